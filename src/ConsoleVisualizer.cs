/*
 * Opens the Lunar console when the first touch is held in the top-right quarter of the screen for
 * PressTime seconds. Its owner must call Update every frame.
 */
using UnityEngine;

public class ConsoleVisualizer
{
	public const float PressTime = 2f;
	float _pressTimeLeft;
	bool _pressTrigger = false;

	public void Update()
	{
		_pressTrigger = Input.touchCount > 0 && IsPositionInActionArea(Input.GetTouch(0).position);
		if (_pressTrigger)
		{
			_pressTimeLeft = _pressTimeLeft - Time.deltaTime;

			if (_pressTimeLeft < 0)
			{
				// Restarting the countdown means that a continued hold reopens the console every
				// two seconds.
				_pressTimeLeft = PressTime;
				LunarConsolePlugin.LunarConsole.Show();
			}
		}
		else
		{
			_pressTimeLeft = PressTime;
			_pressTrigger = false;
		}
	}

	bool IsPositionInActionArea(Vector2 position)
	{
		float viewWidth = Screen.width;
		float viewHeight = Screen.height;

		return position.x > viewWidth / 2 && position.y > viewHeight / 2;
	}
}
