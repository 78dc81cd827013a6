using UnityEngine;
using Spine;
using Spine.Unity;

public class Game_3_CharacterControl : MonoBehaviour
{
	public SkeletonGraphic m_Skeleton;
	
	private Bone bone;

	[SpineBone(dataField: "skeletonAnimation")]
	public string boneName = "hand_Ik";

	private float xMin = 2f;
	private float xMax = 10f;

	public void SetBone()
	{
		bone = m_Skeleton.Skeleton.FindBone(boneName);
	}

	void Update()
	{
		if (bone == null)
		{
			return;
		}

		// Get Mouse or Touch position in screen space
		Vector2 mousePosition = Input.mousePosition;

		// Convert the position from screen space to world space
		Vector2 targetWorldPos = Camera.main.ScreenToWorldPoint(mousePosition);

		// Change the bone position
		float clampedX = Mathf.Clamp(targetWorldPos.x, xMin, xMax);
		Vector2 skeletonSpacePos = m_Skeleton.transform.InverseTransformPoint(new Vector3(clampedX, targetWorldPos.y, 0f)) / m_Skeleton.canvas.referencePixelsPerUnit;
		bone.SetPositionSkeletonSpace(skeletonSpacePos);
	}
}
