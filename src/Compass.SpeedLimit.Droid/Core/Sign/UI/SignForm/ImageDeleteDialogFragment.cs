/*
 * Builds a warning alert, with the hosting activity as context, that asks whether to remove an
 * image. It offers Yes and No buttons, and each one dismisses the dialog by casting the sender to
 * AlertDialog.
 */
using Android.App;
using Android.Content;
using Android.OS;

using AndroidX.Fragment.App;

namespace Compass.SpeedLimit.Droid.Core.Sign.UI.SignForm
{
    public class ImageDeleteDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            alert.SetTitle("Warning");
            alert.SetMessage("Do you want to remove this image?");
            alert.SetPositiveButton("Yes", (sender, args) =>
            {
                ((AlertDialog)sender).Dismiss();
            });
            alert.SetNegativeButton("No", (sender, args) =>
            {
                ((AlertDialog)sender).Dismiss();
            });
            // Create only builds the dialog; DialogFragment shows the instance returned here.
            return alert.Create();
        }
    }
}
