/*
 * Starts the loading dots and picks a random advice line each time the window opens; stops the
 * dots once it has hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LoadingWindow : UIWindowBase
{
	[SerializeField]
	private Dotter _dotter;

	[SerializeField]
	private AdviceGenerator _adviceGenerator;

	public override void OnShowBegin()
	{
		base.OnShowBegin();
		_dotter.Show();
		_adviceGenerator.Generate();
	}

	public override void OnHideEnd()
	{
		base.OnHideEnd();
		_dotter.Hide();
	}
}
