// Stand-in for RadialBlurEffect2, an outside camera image effect (a radial blur drawn over the camera's picture):
// it keeps its settings; nothing is drawn here.
using UnityEngine;

public class RadialBlurEffect2 : MonoBehaviour
{
    public float blurFactor;
    public float lerpFactor;
    public Vector2 blurCenter = new Vector2(0.5f, 0.5f);
}
