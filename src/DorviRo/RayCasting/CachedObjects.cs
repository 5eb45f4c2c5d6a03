/*
 * Bundles a ray, distance, collider flag, hit results and group IDs into one value.
 */
namespace DorviRo.RayCasting
{	
	public struct CachedObjects
	{
		public DRCRay ray;
		public float distance;
		public bool ignoreColliders;
		public DRCHitInfo[] hitInfos;
		public string[] groupdIDs;
		
		/// <summary>
		/// Arrays are stored by reference, so later changes by the caller show through this struct.
		/// </summary>
		public CachedObjects(DRCRay _ray, float _distance, bool _ignoreColliders, DRCHitInfo[] _hitInfos, string[] _groupdIDs)
		{
			ray = _ray;
			distance = _distance;
			ignoreColliders = _ignoreColliders;
			hitInfos = _hitInfos;
			groupdIDs = _groupdIDs;
		}
	}
}
