using UnityEngine;

public class Deactivator : MonoBehaviour {

	/// <summary>
	/// Lets other code or events hide this GameObject through one public method.
	/// </summary>
	public void DeactivateMe()
    {
        this.gameObject.SetActive(false);
    }
}
