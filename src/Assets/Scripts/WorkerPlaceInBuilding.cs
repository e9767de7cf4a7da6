/*
 * Serializable slot linking a building, its UI button, images and star to the worker occupying it.
 */
using System.Xml.Serialization;
using UnityEngine.UI;
using UnityEngine;

namespace game
{
	[System.Serializable]
	public class WorkerPlaceInBuilding
	{
		public CUniversalObject uni_object;
		public Button button;
		public Image button_image;
		public Image button_marker;
		public GameObject star;

		public CWorker worker;
	}
}
