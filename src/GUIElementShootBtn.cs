/*
 * Lets the shoot button change state only when the weapon is zoomed or idle and not reloading, the
 * player is not moving, the tutorial allows it and it is not hidden.
 */
using UnityEngine;

public sealed class GUIElementShootBtn : GUIElementBtn
{
	public sealed override bool CanChangeState()
	{
		return ((IsZoomed() || IsIdle()) && !IsReloading() && !PlayerMoveController.instance.IsMoving() && tutorialEnabled && !hidden);
	}
	
	private bool IsZoomed()
	{
		return Weapon.instance.IsInState(Weapon.WeaponState.Zoomed);
	}

	private bool IsReloading()
	{
		return Weapon.instance.IsInState(Weapon.WeaponState.Reload);
	}

	private bool IsIdle()
	{
		return Weapon.instance.IsInState(Weapon.WeaponState.Idle);
	}
}
