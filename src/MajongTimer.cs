using UnityEngine;

namespace Majong
{
public class MajongTimer : MonoBehaviour {

	public float GoldTime = 180;	// seconds for 3 stars
	public float SilverTime = 300;	// seconds for 2 stars, slower games earn 1

	private MajongController controller;

	private float fullTime;
	public float FullTime
	{
		get { return fullTime; }
	}

	public int Medal
	{
		get
		{
			if(fullTime <= GoldTime) return 3;
			if(fullTime <= SilverTime) return 2;
			return 1;
		}
	}

	void Awake () {
		controller = GetComponent<MajongController>();
	}

	void Update () {
		if(!controller.Pause)
			fullTime += Time.deltaTime;
	}
}
}
