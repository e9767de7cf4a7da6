/*
 * BubbleInfo carries what a bubble displays: a title key, a screen position, a needed-resources
 * list, an income list, a postfix key and a flag. CBubble.ShowBubble fills the title, need row and
 * income row from that data, then waits for time_offset before Update calls showBubble, which
 * moves the bubble into view and keeps it inside the parent interface. Hiding moves the bubble
 * along z and leaves it active. While the bubble is active, every resource-count change redraws
 * the need row. In invert mode the need row shows only the resources still missing, until the
 * player can afford all of them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public struct BubbleInfo
	{
		public string title;
		public Vector2 position;

		public ResourceList needRes;
		public ResourceList incomRes;

		public int nowCount;
		public int afterCount;

		public string need_postfix;

		public bool always_available;

		/// <summary>
		/// A struct constructor must assign every field, so both counts start at 0.
		/// </summary>
		public BubbleInfo(string _title, Vector2 _position, ResourceList _needRes = null, ResourceList _incomRes = null, string _postfix ="",bool _always_available = false)
		{
			title = _title;
			position = _position;

			needRes = _needRes;
			incomRes = _incomRes;

			nowCount  = 0;
			afterCount  = 0;

			need_postfix = _postfix;
			always_available = _always_available;
		}
	}

	public class CBubble : MonoBehaviour
	{
		public GameObject bubble;
		RectTransform bubbleRectTransform;
		Vector2 halfInterfaceSize;

		public Text Title;
		public GameObject NeedRow, IncomeRow, NowRow, AfterRow;
		public Image  HeroImage, Picture;

		public Sprite[]  PeopleTypeToSprite;

		BubbleInfo bubbleInfo;

		Color defaultColor, brightColor;

		float endTime;
		bool isTimeSet;

		List<Text> incomeTexts = new List<Text>();
		List<Text> needTexts = new List<Text>();

		List<Image> incomeImage = new List<Image>();
		List<Image> needImage = new List<Image>();

		bool invert_need_row = false;

		void Start()
		{
			// The bubble is activated once here; hideBubble and showBubble then only change its z
			// position.
			bubble.SetActive(true);

			bubbleRectTransform = bubble.GetComponent<RectTransform>();
			// Half the parent rect's size is the bound that showBubble clamps the anchored
			// position against.
			halfInterfaceSize = bubble.transform.parent.GetComponent<RectTransform>().sizeDelta / 2;

			incomeTexts.AddRange(IncomeRow.GetComponentsInChildren<Text>());
			// The first Text found in each row is dropped so that it is not used as a value slot.
			incomeTexts.RemoveAt(0);

			needTexts.AddRange(NeedRow.GetComponentsInChildren<Text>());
			needTexts.RemoveAt(0);

			incomeImage.AddRange(IncomeRow.GetComponentsInChildren<Image>());

			needImage.AddRange(NeedRow.GetComponentsInChildren<Image>());

			// These colours come from the row texts as first set up: the need text's colour marks
			// unaffordable amounts, and the income text's colour is the normal one.
			brightColor = needTexts[0].color;
			defaultColor = incomeTexts[0].color;

			CLevelController.Instance.OnResourceCountChange.AddListener(UpdateBuble);

		}

		/// <summary>
		/// A null title leaves the current bubble as it is.
		/// </summary>
		public void ShowBubble(BubbleInfo _bubbleInfo, float time_offset = 0.25f, bool is_invert_need_row = false)
		{

			if (_bubbleInfo.title == null)
				return;

			bubbleInfo = _bubbleInfo;


			Title.text = TextReplaceController.getTextByKey(bubbleInfo.title);

			invert_need_row = is_invert_need_row;

			// The shortfall is computed as needed minus owned, with negative values dropped; for
			// example, needing 5 wood while holding 3 shows 2.
			if(invert_need_row && bubbleInfo.need_postfix == string.Empty)
			{
				((NeedRow.transform.Find("need_text")).GetComponent<Text>()).text = TextReplaceController.getTextByKey("Not_enough");

				ResourceList temp = bubbleInfo.needRes.Copy();
				temp.RemResourceList(CLevelController.Instance.resource);
				temp.RemoveNegativeValues();
				NeedRow.SetActive(fillBubbleLine(temp, needImage, needTexts, true));

				((NeedRow.transform.Find("postfix_text")).GetComponent<Text>()).text = string.Empty;
			}
			else
			{
				NeedRow.SetActive(fillBubbleLine(bubbleInfo.needRes, needImage, needTexts,true));

				((NeedRow.transform.Find("need_text")).GetComponent<Text>()).text = TextReplaceController.getTextByKey("Need");

				if(bubbleInfo.need_postfix != string.Empty)
				{
					((NeedRow.transform.Find("postfix_text")).GetComponent<Text>()).text = TextReplaceController.getTextByKey(bubbleInfo.need_postfix);
				}
				else
				{
					((NeedRow.transform.Find("postfix_text")).GetComponent<Text>()).text = string.Empty;
				}
			}


			// The bonus-adjusted list is stored back into bubbleInfo so that UpdateBuble later
			// draws the same values.
			bubbleInfo.incomRes = CLevelController.Instance.UseAllIncomeResourcesBonus(bubbleInfo.incomRes);
			IncomeRow.SetActive(fillBubbleLine(bubbleInfo.incomRes, incomeImage, incomeTexts,false) && !invert_need_row);

			NowRow.SetActive(false);
			AfterRow.SetActive(false);

			endTime = Time.time + time_offset;
			isTimeSet = true;

			// The pivot is reset on every show because showBubble may have flipped it below the
			// anchor.
			bubbleRectTransform.pivot = new Vector2(0.5f, -0.17f);
			// The z value is 100 here, becomes -25 once the delayed showBubble runs, and becomes
			// -100 in hideBubble.
			bubbleRectTransform.position = new Vector3(bubbleInfo.position.x,bubbleInfo.position.y+0,100);

		}

		/// <summary>
		/// Repositions at once and skips the show delay.
		/// </summary>
		public void updatePosition (Vector2 new_pos)
		{
			bubbleInfo.position = new_pos;
			showBubble();
		}

		void UpdateBuble()
		{

			if (!bubble.activeSelf)
				return;

			// In invert mode the shortfall is recomputed; once it is empty, the bubble switches
			// back to the normal "Need" row, shows income again and leaves invert mode.
			if(invert_need_row)
			{


				ResourceList temp = bubbleInfo.needRes.Copy();
				temp.RemResourceList(CLevelController.Instance.resource);
				temp.RemoveNegativeValues();


				if(temp.isEmpy())
				{
					((NeedRow.transform.Find("need_text")).GetComponent<Text>()).text = TextReplaceController.getTextByKey("Need");
					NeedRow.SetActive(fillBubbleLine(bubbleInfo.needRes, needImage, needTexts, true));
					IncomeRow.SetActive(fillBubbleLine(bubbleInfo.incomRes, incomeImage, incomeTexts,false));
					invert_need_row = false;
				}
				else
				{
					NeedRow.SetActive(fillBubbleLine(temp, needImage, needTexts, true));
				}
			}
			else
			{
				NeedRow.SetActive(fillBubbleLine(bubbleInfo.needRes, needImage, needTexts, true));
			}



		}

		/// <summary>
		/// Runs the delayed placement once, after endTime has passed.
		/// </summary>
		void Update()
		{
			if (!isTimeSet)
				return;

			if (Time.time < endTime)
				return;

			showBubble();
			isTimeSet = false;
		}

		void showBubble()
		{
			bubbleRectTransform.position = new Vector3(bubbleInfo.position.x,bubbleInfo.position.y+0,-25);

			Vector2 pos = bubbleRectTransform.anchoredPosition;

			// If the top edge would pass the interface's upper bound, the pivot is flipped so the
			// bubble hangs below the anchor.
			if (pos.y + bubbleRectTransform.sizeDelta.y >= halfInterfaceSize.y)
				bubbleRectTransform.pivot = new Vector2(0.5f, 1.25f);

			// Example: with a half width of 400 and a bubble width of 200, x is clamped to the
			// range -300 to 300.
			float width = halfInterfaceSize.x - bubbleRectTransform.sizeDelta.x / 2f;
			if (pos.x > width)
				pos.x  = width;
			else if (pos.x < -width)
				pos.x = -width;


			bubbleRectTransform.anchoredPosition = pos;
		}

		public void hideBubble()
		{
			bubbleRectTransform.position = new Vector3(bubbleRectTransform.position.x,bubbleRectTransform.position.y,-100);
			isTimeSet=false;

			invert_need_row = false;
		}
		
		public bool isBubbleVisible()
		{
			return bubble.activeSelf;
		}

		/// <summary>
		/// Fills one icon and one text slot per shown, positive entry, up to the smaller slot
		/// count, then hides the unused slots and returns true when any slot was filled.
		/// </summary>
		bool fillBubbleLine(ResourceList res,
		                    List<Image> images, List<Text> texts, bool isChangeColor)
		{
			if (res == null)
				return false;
			
			int needLineMaxLenght = Mathf.Min(images.Count, texts.Count);
			
			int i = 0;
			foreach (var item in res)
			{
				if (i >= needLineMaxLenght)
					break;
					
				if (item.Value <= 0)
						continue;

				if(!ResourceList.isNeedShow(item.Key))
				{
					continue;
				}

				// A value of 1 or above 999 shows only the icon; a value of 20 shows "20".
				texts[i].text = item.Value == 1 || item.Value > 999 ? string.Empty : item.Value.ToString();
				images[i].sprite = item.Key;
				
				if (isChangeColor)
				{
					bool enoughtRes = CLevelController.Instance.EnoughResource(item.Key, item.Value);
					// always_available keeps the normal colour even when the resource is short.
					texts[i].color = (enoughtRes || bubbleInfo.always_available) ? defaultColor : brightColor;
				}
				
				i++;
			}
			
			for (int j = 0; j < needLineMaxLenght; j++)
			{
				bool b = j < i;
				images[j].gameObject.SetActive(b);
				texts[j].gameObject.SetActive(b);
				
			}
			
			return i != 0;
		}
	}

}
