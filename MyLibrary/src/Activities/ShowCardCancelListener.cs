/*
 * Wraps a .NET Action as an Android dialog cancel listener and calls it whenever the dialog is
 * cancelled.
 */
using System;
using Android.Content;
using Java.Lang;

namespace MyLibrary.Activities
{
	public class ShowCardCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
	{
		readonly Action _onCancel;

		public ShowCardCancelListener(Action onCancel)
		{
			_onCancel = onCancel;
		}

		public void OnCancel(IDialogInterface dialog)
		{
			_onCancel();
		}
	}
}
