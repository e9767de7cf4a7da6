/*
 * Keeps a list of sprites and shows one at a time, tracked by currentIndex, on the attached
 * SpriteRenderer or, if there is none, on a UI Image. Every frame change goes through
 * SetSpriteByIndex, which returns false for an out-of-range index or the index already shown, and
 * that false result is what ends the stepping coroutines. autoUpdate plays the frames forward or
 * backward over a given time, and uniObjectUpdate ties the frame to the work progress of the
 * parent CUniversalObject. anim_enabled stays true while a coroutine is driving the frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace game
{
public class CImageHolder : MonoBehaviour {
	public List<Sprite> Sprites = new List<Sprite>();
	
	public bool anim_enabled { get; private set; }
	
	SpriteRenderer spriteRenderer;
	Image image;
	public int currentIndex;
	
	CUniversalObject uni_object;
	
	void OnEnable() {
		anim_enabled = false;
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		image = gameObject.GetComponent<Image>();
		
		// Needs a parent transform. uni_object stays null when the parent has no CUniversalObject,
		// and then uniObjectUpdate does nothing.
		uni_object = transform.parent.GetComponent<CUniversalObject>();
	}
	
	public void addSprite(Sprite _sprite) {
		Sprites.Add(_sprite);
	}
	
	public void removeLastSprites(int _count) {
		// A count of zero, or more than the list holds, is ignored. With 5 sprites and _count 2,
		// indices 3 and 4 are removed.
		if (_count > Sprites.Count || _count == 0) {
			return;
		}
		
		Sprites.RemoveRange(Sprites.Count - _count, _count);
	}
	
	public bool SetSpriteByIndex(int index) {
		if (index < 0 || index >= Sprites.Count) {
			return false;
		}
		// Asking for the frame already shown reports no change, which ends any loop stepping
		// through nextSprite.
		if (index == currentIndex) {
			return false;
		}
		
		
		// When both renderers are present, the SpriteRenderer is the one used.
		if (spriteRenderer)
			spriteRenderer.sprite = Sprites[index];
		else
			image.sprite = Sprites[index];
		
		currentIndex = index;
		return true;
	}
	
	public void setLastSprite() {
		SetSpriteByIndex(Sprites.Count - 1);
	}
	
	
	bool nextSprite() {
		return SetSpriteByIndex(currentIndex + 1);
	}
	
	bool privSprite() {
		return SetSpriteByIndex(currentIndex - 1);
	}
	
	public void NextSprite() {
		nextSprite();
	}
	
	public void PrivSprite() {
		privSprite();
	}
	
	public int getCount() {
		return Sprites.Count;
	}
	
	public void RandomSprite() {
		// The integer form of Random.Range excludes the maximum, so the index is in [0, Count). If
		// it picks the current index, nothing changes.
		var index = Random.Range(0, Sprites.Count);
		SetSpriteByIndex(index);
	}
	
	/// <summary>
	/// A positive time restarts from frame 0 and plays forward. Zero or a negative time plays
	/// backward from the current frame over the absolute time.
	/// </summary>
	public void autoUpdate(float time) {
		if (time > 0) {
			currentIndex = 0;		
			StartCoroutine(switchImageByTimer(time));
		} else {
			StartCoroutine(reverseSwitchImageByTimer(-time));
		}
	}
	
	public void uniObjectUpdate() {
		if (!uni_object) {
			return;
		}
		
		// Stops any timer coroutine that is running, so only one coroutine drives the frames.
		StopAllCoroutines();
		StartCoroutine(switchImageByCurrentWorkTime());
	}
	
	IEnumerator switchImageByCurrentWorkTime() {
		if (Sprites.Count <= 1 || currentIndex >= Sprites.Count) {
			yield break;
		}
		
		anim_enabled = true;
		Stage stage = uni_object.config.getCurrentStage();
		int finished_stage_count = uni_object.finished_stage_count;
		
		while (uni_object.is_working_now) {
			// Each sprite gets an equal slice of the stage's WorkTime. For example, WorkTime 10
			// with 5 sprites gives 2 seconds per frame.
			float wait_timer = stage.WorkTime / (float)Sprites.Count;
			
			// Lines the index up with the work done so far, bypassing SetSpriteByIndex. At
			// current_work_time 5 with 2-second slices, the index becomes 1, and the nextSprite
			// call after the wait shows frame 2.
			currentIndex = (int)(uni_object.current_work_time / wait_timer) - 1;
			
			float _timer = 0;
			while (_timer < wait_timer && uni_object.is_working_now) {
				_timer += Time.deltaTime;
				// Recomputed every frame, so a change to WorkTime in the middle of a slice takes
				// effect.
				wait_timer = stage.WorkTime / (float)Sprites.Count;
				yield return new WaitForEndOfFrame();
			}
			
			// Stops after the last frame, or when the object has finished another stage in the
			// meantime. In both cases it snaps to the last frame.
			if (!nextSprite() || finished_stage_count != uni_object.finished_stage_count) {
				SetSpriteByIndex(Sprites.Count - 1);				
				break;
			}
		}
		
		SetSpriteByIndex(Sprites.Count - 1);
		anim_enabled = false;
	}
	
	IEnumerator switchImageByTimer(float time) {
		if (Sprites.Count <= 1 || currentIndex >= Sprites.Count) {
			yield break;
		}
		
		anim_enabled = true;		
		// The time is split over the frames still ahead. For example, time 6 with 4 sprites from
		// index 0 gives 1.5 s per step.
		float wait_timer = time / (Sprites.Count - currentIndex);
		
		yield return new WaitForSeconds(wait_timer);
		while (nextSprite()) {
			yield return new WaitForSeconds(wait_timer);
		}
		
		anim_enabled = false;
	}
	
	IEnumerator reverseSwitchImageByTimer(float time) {
		if (Sprites.Count <= 1 || currentIndex <= 0) {
			yield break;
		}
		
		anim_enabled = true;		
		// The time is split over the backward steps left. For example, index 3 and time 6 give 2 s
		// per step.
		float wait_timer = time / currentIndex;
		
		yield return new WaitForSeconds(wait_timer);
		while (privSprite()) {
			yield return new WaitForSeconds(wait_timer);
		}
		
		anim_enabled = false;
	}
	
	public void switchImageByRatio(float ratio) {
		// Maps a ratio to a frame. With 4 sprites the period is 0.25, so ratio 0.5 gives index 2.
		// A ratio of 1 gives index Count, which is rejected.
		float period = 1f / (float)Sprites.Count;
		SetSpriteByIndex((int)(ratio / period));
	}
}

}
