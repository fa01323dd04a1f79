using System.Collections.Generic;
using UnityEngine;

// One player's area of the map: its root object, its stick, and the bridges and grounds drawn in it.
public class GameAreaInfo
{
	public GameObject selfObject;
	public int areaId = 0;
	public GameObject stickObject;
	// 0 idle, -1 a redraw is asked for, 1 drawing.
	public int drawing = 0;
	public List<GameObject> birdgeList = new List<GameObject>();
	public List<GameObject> groudList = new List<GameObject>();
}
