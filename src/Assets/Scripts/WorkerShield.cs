/*
 * Turns a worker's shield look on or off by activating the child "shield" object and swapping the
 * body renderer's shader between "Standard" (shielded) and "Custom/Outlined". Start applies the
 * initial flag, enableShield sets a new one, and updateShield reapplies the stored one.
 */
using UnityEngine;
using UnityEngine.UI;


namespace game
{
	public class WorkerShield : MonoBehaviour
	{
		public bool shield_enabled = false;

		GameObject shield;
		SkinnedMeshRenderer rend;
		Shader shader_shield, shader_normal;

		void Start ()
		{
			shield = CommonIncludes.getChildGameObject (gameObject, "shield");
			GameObject body = CommonIncludes.getChildGameObject (gameObject, "body");
			if (body) {
				rend = body.GetComponent<SkinnedMeshRenderer> ();
			}
			shader_shield = Shader.Find ("Standard");
			shader_normal = Shader.Find ("Custom/Outlined");

			if (shield) {
				shield.SetActive (shield_enabled);
				if (rend) {
					// Reading renderer.material gives this renderer its own material instance, so
					// other workers are not affected.
					rend.material.shader = shield_enabled ? shader_shield : shader_normal;
				}
			}

		}

		public void enableShield (bool b)
		{
			shield_enabled = b;

			if (shield) {
				shield.SetActive (b);
			}
			
			if (rend) {
				rend.material.shader = shield_enabled ? shader_shield : shader_normal;
			}

		}

		public void updateShield ()
		{
			if (shield) {
				shield.SetActive (shield_enabled);

			}
			
			if (rend) {
				rend.material.shader = shield_enabled ? shader_shield : shader_normal;
			}

		}
		
	}

}
