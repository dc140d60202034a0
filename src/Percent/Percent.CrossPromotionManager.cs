/*
 * Serializable layout modes and promotion kinds, plus an internal record of a promoted game's id,
 * type, resource URLs, store URL and rId.
 */
using UnityEngine;
using System;

namespace Percent
{
	[Serializable]
	public enum Mode
	{
		VERTICAL,
		HORIZONTAL
	}

	[Serializable]
	public enum PromotionType
	{
		IMAGE,
		SLIDE,
		VIDEO,
		PLAYABLE,
		BADGE
	}

	public struct CrossPromotionData
	{
		internal int gameId;
		internal PromotionType type;
		internal string[] resourceUrl;
		internal string storeUrl;
		internal int rId;
	}
}
