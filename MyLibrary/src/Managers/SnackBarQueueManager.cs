/*
 * Shows snackbars one after another instead of overlapping. The head of the waiting list is the
 * one on screen; snackbars added while it shows are parked in a holding list and moved behind the
 * rest when it is dismissed, after which the next head is shown. Show must be called once to start
 * the queue.
 */
using Android.Content;
using Android.Views;
using Google.Android.Material.Snackbar;
using System.Collections.Generic;

namespace MyLibrary.Managers
{
    public class SnackBarQueueManager : Snackbar.Callback
    {
        readonly List<Snackbar> snackbarsWaiting = new List<Snackbar> ();
        readonly List<Snackbar> snackbarsHolding = new List<Snackbar> ();

        public void ClearQueue ()
        {
            snackbarsHolding.Clear ();
            snackbarsWaiting.Clear ();
        }

        public void AddToQueue (Snackbar snackbar)
        {
            // Indefinite snackbars never dismiss on their own, so they are made long to let the
            // queue advance.
            if (snackbar.Duration == Snackbar.LengthIndefinite)
            {
                snackbar.SetDuration (Snackbar.LengthLong);
            }
            snackbar.AddCallback (this);

            if (snackbarsWaiting.Count > 0 &&
                snackbarsWaiting [0].IsShown)
            {
                snackbarsHolding.Add (snackbar);
            }
            else
            {
                snackbarsWaiting.Add (snackbar);
            }
        }

        public void Show ()
        {
            if (snackbarsWaiting.Count > 0 &&
                !snackbarsWaiting [0].IsShown)
            {
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread (() => snackbarsWaiting [0].Show ());
            }
        }

        public override void OnDismissed (Snackbar snackbar, int evt)
        {
            base.OnDismissed (snackbar, evt);
            snackbar.RemoveCallback (this);
            snackbarsWaiting.Remove (snackbar);
            // Held snackbars go after any still waiting, keeping arrival order.
            if (snackbarsHolding.Count > 0)
            {
                snackbarsWaiting.AddRange (snackbarsHolding);
                snackbarsHolding.Clear ();
            }

            if (snackbarsWaiting.Count > 0)
            {
                snackbarsWaiting [0].Show ();
            }
        }
    }
}
