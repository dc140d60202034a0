/*
 * Banner size choices numbered upward from one; the tablet size is marked obsolete.
 */
using UnityEngine;
using System;

public enum IronSourceBannerSize
{
	BANNER = 1,
	LARGE_BANNER,
	RECTANGLE_BANNER,
	[Obsolete]
	TABLET_BANNER,
	SMART_BANNER
}
