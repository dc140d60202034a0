using System;
using UnityEngine;

namespace PaperPlaneTools
{
	/// <summary>
	/// Platform specific alert adapter.
	/// </summary>
	public interface IAlertPlatformAdapter
	{
		void SetOnDismiss(System.Action action);

		void Show(Alert alert);

		void Dismiss();

		/// <summary>
		/// Name and value arrive as raw strings; implementers parse them.
		/// </summary>
		void HandleEvent(string name, string value);
	}
}
