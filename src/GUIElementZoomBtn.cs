/*
 * Lets the zoom button change state while the weapon is zoomed, idle, reloading or cycling the
 * bolt, and adds an activation highlight that counts as disabling it.
 */
using UnityEngine;

public sealed class GUIElementZoomBtn : GUIElementBtn
{
	public AlphaPulseSpriteRenderer itemActivate;

	public sealed override bool CanChangeState()
	{
		return ((IsZoomed() || IsIdle() || IsReloading()) && !PlayerMoveController.instance.IsMoving() && tutorialEnabled && !hidden);
	}

	private bool IsZoomed()
	{
		return Weapon.instance.IsInState(Weapon.WeaponState.Zoomed);
	}

	/// <summary>
	/// Bolt counts as reloading here, so zoom stays available during the bolt cycle, unlike the
	/// shoot button.
	/// </summary>
	private bool IsReloading()
	{
		return Weapon.instance.IsInState(Weapon.WeaponState.Reload) || Weapon.instance.IsInState(Weapon.WeaponState.Bolt);
	}

	private bool IsIdle()
	{
		return Weapon.instance.IsInState(Weapon.WeaponState.Idle);
	}
	
	public void Activate()
	{
		itemActivate.SetRendererAlpha(1f);
		itemActivate.SetRendererEnabled();
	}
	
	public void Deactivate()
	{
		itemActivate.SetRendererAlpha(0f);
		itemActivate.SetRendererDisabled();
	}

	/// <summary>
	/// Reports the button as disabled while the highlight is on, even if the button itself is
	/// enabled.
	/// </summary>
	public override bool IsEnabled()
	{
		return (button.btnEnabled && !itemActivate.IsEnabled());
	}
}
