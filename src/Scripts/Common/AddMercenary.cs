using UnityEngine;
using game;

namespace game
{
    /// <summary>
    /// Has no fields and an empty Start, so adding it changes no behaviour.
    /// </summary>
    public class AddMercenary : MonoBehaviour {

	    // Use this for initialization
	    void Start () {
	    }

    }
}
