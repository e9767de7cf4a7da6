/*
 * Runs a mahjong solitaire level. Awake gathers the active tiles of each layer object, links grid
 * neighbours and colours the tiles for the top layer. ClickOnChip handles selection and matching:
 * a match completes both tiles, reshuffles the types, steps the current layer down when it is
 * empty and finishes the level once all tiles are done. RearrangeChips swaps sprites among the
 * remaining tiles so that a matching pair lands on free tiles. FinishGame shows fireworks and, one
 * second later, the result panel with the time and stars from MajongTimer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using game;

namespace Majong
{
public class MajongController : MonoBehaviour {

	List<MajongChip> allChips = new List<MajongChip>(100);
	public List<GameObject> Layers;

	MajongChip currentChip;
	int chipCount;
	int completeChipCount;

	int[] layersSize;
	int currentLayer;

	/// <summary>
	/// Each layer's child tiles, inactive slots included, are read as rows of this many in child
	/// order.
	/// </summary>
	public int LayerFullWidth;		// for automaticly initialize near chip
	public int DifferentChipTypes;	
	public GameObject Fireworks;

	public GameObject LevelResultPanel;
	public GameObject InGameMenuPanel;

	private bool isPaused;
	public bool Pause
	{
		get { return isPaused; }
		set { isPaused = value;}
	}

	private bool levelCompleted;
	public bool LevelCompleted
	{
		get { return levelCompleted; }
	}

	void Awake () {
		layersSize = new int[Layers.Count];
		// The layer with the highest index is the top one, because higher layers block lower ones.
		currentLayer = Layers.Count - 1;

		for (int k=0; k<Layers.Count; k++) {
			MajongChip[] chips = Layers[k].GetComponentsInChildren<MajongChip>(true);
			for (int i=0; i<chips.Length; i++)
			{
				if(chips[i].gameObject.activeSelf == false)
					continue;

				allChips.Add(chips[i]);
				layersSize[k]++;

				chipCount++;
				chips[i].Layer = k;
				chips[i].Controller = this;
				
				// Neighbours come from child indexes. With a width of 8, index 9 is row 1, column
				// 1: left is 8, right 10, top 1 and bottom 17 if it exists. Inactive slots keep
				// their grid positions but get no links.
				if( i%LayerFullWidth != 0 && chips[i-1].gameObject.activeSelf)
					chips[i].AddNearChip(chips[i-1], SIDE.LEFT);
				
				if( (i+1)%LayerFullWidth != 0 && chips[i+1].gameObject.activeSelf)
					chips[i].AddNearChip(chips[i+1], SIDE.RIGHT);
				
				if( i >= LayerFullWidth && chips[i-LayerFullWidth].gameObject.activeSelf)
					chips[i].AddNearChip(chips[i-LayerFullWidth], SIDE.TOP);
				
				if( i+LayerFullWidth < chips.Length && chips[i+LayerFullWidth].gameObject.activeSelf)
					chips[i].AddNearChip(chips[i+LayerFullWidth], SIDE.BOTTOM);
			}
		}
		allChips.ForEach( (c) => c.UpdateLayerColor(currentLayer));
	}

	public void ClickOnChip(MajongChip chip)
	{
		// Clicking the selected tile again does nothing, so a tile cannot be deselected this way.
		if(chip == currentChip) return;

		if(currentChip == null)
		{
			currentChip = chip;
			currentChip.SetSelected(true);
			return;
		}
		
		if( currentChip.Type == chip.Type )
		{
			currentChip.SetCompleted();
			chip.SetCompleted();
			
			// Each count drops on the tile's own layer, which may not be the current layer.
			layersSize[currentChip.Layer]--;
			layersSize[chip.Layer]--;
			
			currentChip = null;
			completeChipCount += 2;
			
			RearrangeChips();
			
			// The current layer moves down at most one step per match and stops at 0.
			if(layersSize[currentLayer] <= 0)
			{
				currentLayer = currentLayer > 0 ? currentLayer-1 : 0;
				allChips.ForEach( (c) => c.UpdateLayerColor(currentLayer));
			}
			
			if(completeChipCount >= chipCount)
			{
				FinishGame();
			}
		} 
		else
		{
			currentChip.SetSelected(false);
			currentChip = chip;
			currentChip.SetSelected(true);
		}
	}

	private bool RearrangeChips(bool surely=false)
	{
		// In practice, -2 is completed, -1 is blocked, 0 is free and not yet swapped, and 1 is
		// already swapped.
		int[] things = new int[allChips.Count];		// for (-2/-1)-not available, 0-available, 1-activated
		int[] types = new int[DifferentChipTypes];	

		Vector2 sameTypePair = new Vector2 (-1, -1);
		Vector2 newTypePair = new Vector2 (-1, -1);
		
		for (int i=0; i<allChips.Count; i++) {
			if(allChips[i].IsCompleted)
			{
				things[i] = -2;
				continue;
			}

			// sameTypePair becomes the first remaining tile plus the first later remaining tile of
			// the same type, and newTypePair becomes the first two free tiles.
			if(sameTypePair.x == -1)
				sameTypePair.x = i;
			else if(sameTypePair.y == -1)
			{
				if(allChips[(int)sameTypePair.x].Type == allChips[i].Type)
					sameTypePair.y = i;
			}

			if(allChips[i].IsActivated)
			{
				if(newTypePair.x == -1)
					newTypePair.x = i;
				else if(newTypePair.y == -1)
					newTypePair.y = i;
				
				things[i] = 0;
				types[allChips[i].Type]++;

				// Unless the swap is forced, a free pair of one type means a move already exists,
				// so nothing changes and the method returns false.
				if(surely == false && types[allChips[i].Type] > 1)
					return false;
			}
		   	else
				things[i] = -1;
		}

		// Nothing is swapped without both a remaining matching pair and two free tiles.
		if(sameTypePair.y == -1 || newTypePair.y == -1) return false;
		if(sameTypePair.y == newTypePair.x)	// the first free chip is already of this type: it keeps it, the other free chip takes it
			sameTypePair = new Vector2(sameTypePair.y, sameTypePair.x);

		// Sprites are swapped so the matching pair's type moves onto the two free tiles. If tiles
		// 2 and 9 are type 5 and tiles 4 and 6 are free, then 4 and 6 end up type 5.
		Sprite tempSprite = allChips[(int)sameTypePair.x].ChipImage.sprite;
		allChips[(int)sameTypePair.x].ChangeType(allChips[(int)newTypePair.x].ChipImage.sprite);
		allChips[(int)newTypePair.x].ChangeType(tempSprite);
		
		tempSprite = allChips[(int)sameTypePair.y].ChipImage.sprite;
		allChips[(int)sameTypePair.y].ChangeType(allChips[(int)newTypePair.y].ChipImage.sprite);
		allChips[(int)newTypePair.y].ChangeType(tempSprite);
		
		things[(int)sameTypePair.x] = 1;
		things[(int)sameTypePair.y] = 1;
		things[(int)newTypePair.x] = 1;
		things[(int)newTypePair.y] = 1;

		// Every other remaining tile is swapped with a random later unswapped tile. Because each
		// step is a swap, the count of each type stays the same.
		for (int i=0; i<things.Length; i++) {
			if(things[i] > -2 && things[i] < 1)
			{
				int first_index = i;
				int second_index = getNextRandonIndex(things, i);
				// A tile left without a partner ends the loop and returns false, after the earlier
				// swaps have already started.
				if(second_index == -1) return false;
				
				things[first_index]=1;
				things[second_index]=1;
				tempSprite = allChips[first_index].ChipImage.sprite;
				allChips[first_index].ChangeType(allChips[second_index].ChipImage.sprite);
				allChips[second_index].ChangeType(tempSprite);
			}
		}

		return true;
	}

	private int getNextRandonIndex(int[] arr, int from_index)
	{
		// The last index has no later slot to pair with.
		if(from_index < 0 || from_index >= arr.Length-1)
				return -1;

		int max_index = arr.Length-1;
		// The upper bound is exclusive, so the random pick never hits the last index: with a
		// length of 10 and from 3 it picks 4 to 8. The scan below still reaches the last index.
		int random_index = Random.Range(from_index+1, max_index);
		
		if(arr[random_index] <=0 && arr[random_index] > -2)
				return random_index;
		
		for (random_index=from_index+1; random_index < arr.Length; random_index++) {	// iterate until we not find available
			if(arr[random_index] <=0 && arr[random_index] > -2)
				return random_index;
		}
		return -1;
	}


	private void FinishGame()
	{
		levelCompleted = true;
		Pause = true;
		Fireworks.SetActive(true);
		StartCoroutine(CommonIncludes.doAfterSeconds(1f, 
                                            () => 
		                                     {
												LevelResultPanel.SetActive(true);
												// FullTime is shown as minutes and two-digit
												// seconds, so 125.7 gives "2:05".
												string time_str = string.Format("{0}:{1:00}", (int)GetComponent<MajongTimer>().FullTime / 60, (int)GetComponent<MajongTimer>().FullTime % 60);
												CommonIncludes.getChildGameObject(LevelResultPanel, "time_text").GetComponent<Text>().text = "Time: " + time_str;
												// Star i is shown when i is at most Medal, so a
												// Medal of 2 lights stars 1 and 2.
												for(int i=1; i<=3;++i)
													CommonIncludes.getChildGameObject(LevelResultPanel, "star_"+i).SetActive(i <= this.GetComponent<MajongTimer>().Medal);
										 }));
	}

	public void showInGameMenu(bool b)
	{
		// Once the level is complete the menu stays closed, so the pause set by FinishGame is
		// kept.
		if(LevelCompleted) return;
		InGameMenuPanel.SetActive(b);
		Pause = b;		
	}

	bool buttonLocked;
	public void RearrangeTest()
	{
		if(!buttonLocked)
		{
			buttonLocked = true;
			// The button locks for one second, and surely forces a reshuffle even when a free pair
			// already exists.
			StartCoroutine(CommonIncludes.doAfterSeconds(1f, (() => buttonLocked=false)));
			RearrangeChips(surely:true);
		}
	}
}
}
