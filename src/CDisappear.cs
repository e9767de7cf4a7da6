using UnityEngine;
using UnityEngine.UI;

public class CDisappear : MonoBehaviour {

	public Image image;
	public float showTime = 3f;

	// Use this for initialization
	void Start () {
	
	}

	public void Show (Vector2 position) {
		transform.position = position;
		timeToEnd = showTime;
	}

	private float timeToEnd = -1f;

	// Update is called once per frame
	void Update () {
		if(timeToEnd > 0)
		{
			timeToEnd -= Time.deltaTime;
			// Alpha is the seconds left, so with showTime 3 the image stays opaque until the last
			// second.
			image.color = new Color(1,1,1,timeToEnd);
		}
		
	}
}
