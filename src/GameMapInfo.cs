using UnityEngine;

// One platform of the map: where it stands and how wide it is, and the gap that leads to it from the
// previous platform (its length, its angle, and that angle's sine and cosine).
public class GameMapInfo
{
	public Vector3 pos;
	public float width;
	public Vector3 angle;
	public float sinf;
	public float cosf;
	public float length;
}
