/*
 * Models one mahjong solitaire tile and its blocking neighbours. The controller adds same-layer
 * side neighbours, and Start adds overlapping tiles from higher layers and reads the tile type
 * from its sprite name. A tile is free when nothing lies above it and at most one horizontal and
 * one vertical neighbour remain. Completing a tile notifies every tile that listed it as a
 * neighbour, so they drop it, and then the tile flies off and deactivates. Clicks on free tiles go
 * to the controller, and clicks on blocked tiles flash a red highlight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using game;

/// <summary>
/// AddNearChip uses the side to pick a list: TOP and BOTTOM share one list, and LEFT and RIGHT
/// share another.
/// </summary>
public enum SIDE {TOP, BOTTOM, LEFT, RIGHT, ABOVE};

namespace Majong
{
public class MajongChip : MonoBehaviour {

	private static Color enableColor = CommonIncludes.ConvertColor(255, 255, 255, 255);
	private static Color disableColor = CommonIncludes.ConvertColor(255, 255, 255, 0);
	private static Color dangerColor = CommonIncludes.ConvertColor(255, 75, 75, 255);
	private static Color darkColor = CommonIncludes.ConvertColor(170, 170, 130, 255);

	public SpriteRenderer ChipImage;
	public SpriteRenderer SelectionImage;

	private List<MajongChip> horizontalNear = new List<MajongChip>();
	private List<MajongChip> verticalNear = new List<MajongChip>();
	private List<MajongChip> aboveNear = new List<MajongChip>();

	private Vector3 defaultScale;
	private System.Action<MajongChip> notifications;
	private Collider2D Collider;
	private Coroutine selectedCoroutine;
	private bool isCompleted;

	public bool IsActivated
	{
		// A tile with both its left and right neighbours still present has a horizontal count of 2
		// and is blocked; it becomes free once either of them completes.
		get { return aboveNear.Count == 0 && horizontalNear.Count <= 1 && verticalNear.Count <= 1; }
	}

	public bool IsCompleted
	{
		get { return isCompleted; }
	}

	public MajongController Controller { get; set; }
	public int Layer { get; set; }
	public int Type { get; private set; }

	public System.Action<MajongChip> Notification
	{
		// Each assignment adds another handler, and earlier ones stay subscribed.
		set {notifications += value;}
	}

	void Start () {
		Collider = GetComponent<Collider2D>();
		
		// At most ten overlaps are read, and any further ones are not registered as blockers.
		Collider2D[] overlapResult = new Collider2D[10];
		int number = Collider.OverlapCollider(new ContactFilter2D(), overlapResult);
		for (int i=0; i<number; ++i) {
			MajongChip chip = overlapResult[i].GetComponent<MajongChip>();
			// Only overlapping tiles on a higher layer block this one, and every overlapping
			// collider is expected to carry a MajongChip.
			if(chip.Layer > this.Layer)
				AddNearChip(chip, SIDE.ABOVE);
		}

		ChipImage = GetComponent<SpriteRenderer>();
		// The sprite name must be "chip_" followed by an integer, so "chip_7" gives type 7; any
		// other form makes Convert throw.
		Type = System.Convert.ToInt32(ChipImage.sprite.name.Replace("chip_", string.Empty));
		defaultScale = transform.localScale;
	}

	public void AddNearChip(MajongChip chip, SIDE side)
	{
		switch(side)
		{
			case SIDE.TOP:
			case SIDE.BOTTOM: verticalNear.Add(chip); break;
			case SIDE.LEFT:
			case SIDE.RIGHT: horizontalNear.Add(chip); break;
			case SIDE.ABOVE: aboveNear.Add(chip); break;
		}

		// Subscribes to the neighbour's completion so that this tile removes it from its lists
		// when it goes.
		chip.Notification = NotificateMe;
	}

	public void OnMouseUp()
	{
		if(isCompleted || Controller.Pause) return;

		if(IsActivated)
		{
			Controller.ClickOnChip(this);
		}
		else if(SelectionImage)
		{
			if(selectedCoroutine != null)
				StopCoroutine(selectedCoroutine);

			// Flashes the selection alpha between 0 and 1 in the danger red over 0.2 seconds, and
			// stops any earlier highlight animation first.
			selectedCoroutine = StartCoroutine(CommonIncludes.universalPingPongLerp(0, 1, 0.2f, true, 
                                                                                     (float a) => SelectionImage.color = new Color(dangerColor.r, dangerColor.g, dangerColor.b, a)));
		}
	}

	public void SetSelected(bool b)
	{
		if(SelectionImage)
		{
			// The highlight is cleared first, so deselecting leaves it invisible and only
			// selecting starts the fade-in.
			SelectionImage.color = disableColor;
			if(b)
			{
				if(selectedCoroutine != null)
					StopCoroutine(selectedCoroutine);

				selectedCoroutine = StartCoroutine(CommonIncludes.universalTimeLerp(0, 1, 0.25f, 
                                                                                    (float a) => SelectionImage.color = new Color(enableColor.r,enableColor.g,enableColor.b, a)));
			}
			else if(selectedCoroutine != null)
				StopCoroutine(selectedCoroutine);
		}
	}

	public void SetCompleted()
	{
		// Neighbours are notified right away, so their IsActivated values are already updated when
		// the controller rearranges after a match.
		if(notifications != null)
			notifications(this);
		StartCoroutine(completeAnim());
		GetComponent<Collider2D>().enabled = false;
		isCompleted = true;
	}

	private IEnumerator completeAnim()
	{
		float flyTime = 1.5f;
		float currentFlyTimer = 0;
		Vector3 fromPos = transform.position;
		Vector3 toPos = transform.position - new Vector3(0,8,10);
		
		if(SelectionImage) SelectionImage.gameObject.SetActive(false);

		Quaternion fromRot = transform.rotation;
		Quaternion toRot = Quaternion.Euler(0, 0, Random.Range(200,300));

		// The tile fades only in the last 30% of the flight: with 1.5 s it starts fading at 1.05 s
		// and is clear at 1.5 s.
		float invisibleOffset = flyTime * 0.7f;
		while(currentFlyTimer < flyTime)
		{
			currentFlyTimer += Time.deltaTime;
			transform.rotation = Quaternion.Lerp(fromRot, toRot, currentFlyTimer/flyTime);
			transform.position = Vector3.Lerp(fromPos, toPos,  currentFlyTimer/flyTime);
			
			if(currentFlyTimer >= invisibleOffset)
			{
				ChipImage.color = Color.Lerp(enableColor, disableColor, (currentFlyTimer-invisibleOffset)/(flyTime-invisibleOffset));
			}
			
			yield return new WaitForEndOfFrame();
		}

		gameObject.SetActive(false);
	}

	private void NotificateMe(MajongChip sender)
	{
		// Each later list is tried only when the sender was not found in the earlier one.
		bool succeed = horizontalNear.Remove(sender);
		if(!succeed) succeed = verticalNear.Remove(sender);
		if(!succeed) succeed = aboveNear.Remove(sender);
	}

	public void UpdateLayerColor(int currentLayer)
	{
		// Tiles on the current layer get full colour and others are darkened; completed tiles keep
		// their fade colour.
		if(!isCompleted)
			ChipImage.color = currentLayer == Layer ? enableColor : darkColor;
	}

	public void ChangeType(Sprite new_sprite)
	{
		// Type changes at once, while the sprite swaps at half of a random 0.15 to 0.35 s
		// duration, midway through the scale ping-pong toward 0.
		Type = System.Convert.ToInt32(new_sprite.name.Replace("chip_", string.Empty));

		float time = Random.Range(0.15f, 0.35f);
		StartCoroutine(game.CommonIncludes.doAfterSeconds(time/2, (() => ChipImage.sprite = new_sprite)));
		StartCoroutine(game.CommonIncludes.universalPingPongLerp(defaultScale.x, 0, time, true, 
		                                                         (float s)=> transform.localScale = new Vector3(s,s,1)));
	}
}
}
