/*
 * Shows one advice line picked at random, looking up a localization key of the form "advice_N"
 * with N from 0 to 9.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class AdviceGenerator : MonoBehaviour
{
	[SerializeField]
	private Text _adviceText;

	public const int AdviceCount = 10;

	public void Generate()
	{
		// Random.Range with int bounds excludes the upper bound, so AdviceCount gives indices 0 to
		// 9.
		int adviceIndex = Random.Range(0, AdviceCount);
		_adviceText.text = LocalizationManager.Instance.GetLocalization(string.Format("{0}_{1}", "advice", adviceIndex));
	}
}
