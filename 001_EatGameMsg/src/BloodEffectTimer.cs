/*
 * Destroys its game object two seconds after the component starts.
 */
using UnityEngine;
public class BloodEffectTimer : MonoBehaviour
{
	void Start()
	{
		Invoke ("DestroyEffect", 2);
	}

	void DestroyEffect()
	{
		Destroy (gameObject);
	}
}
