/*
 * Plays a floating income popup. A coroutine sets the text to the prefix plus the count and either
 * sets or hides the child icon. Over 0.8 s it moves the object one unit up, scaling it in during
 * the first 0.2 s and out during the last 0.2 s, then destroys it. Queued popups share the static
 * LastTime, which spaces successive calls about half a second apart.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace game
{
public class CIncomeText: MonoBehaviour
				{
                /// <summary>
                /// Shared by every instance: the game time before which a newly queued popup has to
                /// wait.
                /// </summary>
                private static float LastTime = 0;
				
				public IEnumerator Show(int count, Sprite resSprite, Vector2 pos, bool isQueue, string prefix_text = "")
				{
					// если пришло в очередь нужно подождать
					if (isQueue) {
						// Example: with LastTime 3.0 at Time.time 2.2, this popup waits 0.8 s, and
						// LastTime moves to 3.5 for the next one.
						var waitTime = LastTime - Time.time;
						if (waitTime > 0f)
						{
							
							LastTime += 0.5f;
							yield return new WaitForSeconds(waitTime);	
												
						}
            			// Keeps the slot at least half a second ahead of now, so a queued popup
            			// that did not wait still delays the next one.
            			LastTime = Mathf.Max(LastTime, Time.time + 0.5f);
    				}
					gameObject.SetActive(true);
					gameObject.GetComponent<Text>().text = prefix_text + count;
					if (resSprite != null)
						CommonIncludes.getChildGameObject(gameObject, "icon").GetComponent<Image>().sprite = resSprite;
					else
						CommonIncludes.getChildGameObject(gameObject, "icon").GetComponent<Image>().enabled = false;


                    Vector3 startPosition = pos;
                    // Uses the parent's depth so the popup sits on the same plane as its
                    // container.
                    startPosition.z = transform.parent.position.z;
                    Vector3 endPosition = startPosition + new Vector3(0, 1, 0); 
                    Vector3 startScale = new Vector3(0, 0, 0);
                    Vector3 endScale = new Vector3(1, 1, 1);
                    float fullAnimTime = 0.8f;
					float scaleTime = 0.2f;
                    float elapsedTime = 0.0f;
					while(elapsedTime < fullAnimTime) 
					{
						
						elapsedTime += Time.deltaTime;
						transform.position = Vector3.Lerp(startPosition, endPosition, (elapsedTime / (fullAnimTime)));
						if ( elapsedTime < scaleTime) //начало
						    transform.localScale = Vector3.Lerp(startScale, endScale, (elapsedTime / (scaleTime)));
						else if (elapsedTime > (fullAnimTime - scaleTime)) //конец
							transform.localScale = Vector3.Lerp(endScale, startScale, ((elapsedTime - (fullAnimTime - scaleTime)) / (scaleTime)));

						yield return null;
					}
                    // Each popup is used once, because the coroutine destroys its own object at
                    // the end.
                    Destroy(gameObject);
				}

				}
}
