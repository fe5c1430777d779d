/*
 * Marks the transform where the next banner piece gets attached.
 */
using UnityEngine;

public class BannerLocator : MonoBehaviour
{
	public Transform NextLocator;
}
