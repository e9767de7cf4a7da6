/*
 * Asset type, creatable from the editor's Create menu, holding one string and one sprite.
 */
using UnityEngine;


namespace game {
	[CreateAssetMenu]
	public class TestData : ScriptableObject {

        public string s1;

        public Sprite sprite1;
    }
}
