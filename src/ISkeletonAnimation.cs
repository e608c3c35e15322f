/// <summary>
/// Bone-update callback taking a SkeletonRenderer. The animation interface raises local, world and
/// complete update events, and also exposes LateUpdate and its Skeleton.
/// </summary>
public delegate void UpdateBonesDelegate(SkeletonRenderer skeletonRenderer);

public interface ISkeletonAnimation {
  event UpdateBonesDelegate UpdateLocal;
  event UpdateBonesDelegate UpdateWorld;
  event UpdateBonesDelegate UpdateComplete;
  void LateUpdate();
  Spine.Skeleton Skeleton { get; }
}
