/*
 * Vertical or horizontal flag, with default internal access within this assembly.
 */
using UnityEngine;

namespace Percent.View
{
	enum ScreenOrientation
	{
		VERTICAL,
		HORIZONTAL
	}
}
