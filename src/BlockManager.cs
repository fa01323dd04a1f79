using UnityEngine;

// On the stick and on the stones. A stick with itemStatus 1 (the power-up's shield) breaks a stone
// that it touches.
public class BlockManager : MonoBehaviour
{
	public int itemStatus = 0;

	void OnTriggerEnter(Collider mOther)
	{
		BlockManager mManager = mOther.GetComponent<BlockManager>();
		if (mManager && mManager.itemStatus == 1 && PlayerController.instance)
		{
			PlayerController.instance.GameDrawDestoryStoneObject(this);
		}
	}
}
