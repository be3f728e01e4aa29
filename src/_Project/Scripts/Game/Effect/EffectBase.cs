/*
 * Base for effects that are set up from a string parameter and a position.
 */
using UnityEngine;

public abstract class EffectBase : MonoBehaviour
{
	public abstract void Init(string param, Vector3 pos);
}
