// Stand-in for what a person sees on the phone (the host side of the Android stand-in): a text dump of the top activity's
// visible views, its options menu, its preferences, the open dialog, and the toasts and events since the last dump.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Preference;

namespace Android.Host
{
    internal static class Screen
    {
        internal static string Dump(Device device)
        {
            var text = new StringBuilder();
            var activity = device.Top;
            text.AppendLine($"[{activity?.GetType().Name ?? "no app"}]" + (activity?.Title != null ? " " + activity.Title : ""));
            if (activity != null)
            {
                Views(activity.ContentView, text, "  ");
                foreach (var preference in Device.Fragments(activity).OfType<PreferenceFragmentCompat>().SelectMany(f => f.Preferences))
                    text.AppendLine($"  Preference {preference.Key}: \"{preference.Title}\"" + (preference is CheckBoxPreference c ? (c.Checked ? " [x]" : " [ ]") : "")
                        + (preference.Summary != null ? $" ({preference.Summary})" : ""));
                var items = (device.Menu() as Views.Menu)?.Items.Where(i => i.IsVisible).ToArray();
                if (items?.Length > 0)
                    text.AppendLine("  menu: " + string.Join(" | ", items.Select(i => $"{Inflater.IdName(i.ItemId)} \"{i.TitleFormatted}\"" + (i.IsEnabled ? "" : " (disabled)"))));
                if (device.Popup != null)
                    text.AppendLine("  popup: " + string.Join(" | ", ((Views.Menu)device.Popup.Menu).Items.Where(i => i.IsVisible).Select(i => $"{Inflater.IdName(i.ItemId)} \"{i.TitleFormatted}\"")));
                if (activity.ActionBar.DisplayHomeAsUp) text.AppendLine("  up: yes");
                device.DumpMap(text);
            }
            if (device.TopDialog is Dialog dialog)
            {
                text.AppendLine($"  dialog \"{dialog.Title}\"");
                if (dialog is AlertDialog alert)
                {
                    if (alert.Message != null) text.AppendLine($"    {alert.Message.Replace("\n", " ")}");
                    if (alert is ProgressDialog progress) text.AppendLine($"    progress {progress.Progress}/{progress.Max}");
                    Views(alert.View, text, "    ");
                    if (alert.Buttons.Count > 0) text.AppendLine("    buttons: " + string.Join(" ", alert.Buttons.Values.Select(b => $"[{b.Key}]")));
                }
            }
            lock (Toast.Shown)
                for (; device.ToastsSeen < Toast.Shown.Count; device.ToastsSeen++) text.AppendLine($"  toast: {Toast.Shown[device.ToastsSeen].Replace(" \n", "\n").Replace("\n", " ")}");
            lock (device.Events)
                for (; device.EventsSeen < device.Events.Count; device.EventsSeen++) text.AppendLine($"  event: {device.Events[device.EventsSeen]}");
            return text.ToString();
        }

        // One line per visible view that shows something (layouts only hold the others).
        private static void Views(View view, StringBuilder text, string indent)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return;
            var line = Line(view);
            if (line != null) text.AppendLine(indent + line + Device.BackgroundName(view) + (view.Enabled ? "" : " (disabled)"));
            if (view is ListView list)
            {
                var rows = Rows(list.Adapter, list);
                for (var i = 0; i < rows.Count; i++) text.AppendLine($"{indent}  #{i} {rows[i]}");
            }
            else if (view is ViewGroup group && !(view is Spinner))
                for (var i = 0; i < group.ChildCount; i++) Views(group.GetChildAt(i), text, indent);
        }

        private static string Line(View view)
        {
            var head = view.GetType().Name + (Inflater.IdName(view.Id) is string id ? " " + id : "");
            switch (view)
            {
                case Spinner spinner:
                    var rows = Rows(spinner.Adapter, spinner);
                    var choice = spinner.SelectedItemPosition;
                    return $"{head}: {(choice >= 0 && choice < rows.Count ? rows[choice] : "-")} ({choice} of {rows.Count - 1})";
                case ListView list:
                    return $"{head}: {list.Adapter?.Count ?? 0} rows";
                case CompoundButton button:
                    return $"{head}: \"{button.Text}\" {(button.Checked ? "[x]" : "[ ]")}";
                case TextView textView:
                    if (string.IsNullOrEmpty(textView.Text) && textView.Hint != null) return $"{head}: hint \"{textView.Hint}\"";
                    return $"{head}: \"{(textView.Password ? new string('*', textView.Text?.Length ?? 0) : textView.Text)}\"";
                case ProgressBar progress:
                    return $"{head}: {progress.Progress}/{progress.Max}";
                case WebView web:
                    return $"{head}: {web.Url} \"{web.Title}\"";
                case ImageView image:
                    return head + Device.ImageText(image);
                case ViewGroup _:
                    return view.GetType().Assembly == typeof(View).Assembly ? null : head;
                default:
                    return head;
            }
        }

        // The text an adapter's rows show (their text views, or the hint of an empty one).
        internal static List<string> Rows(IAdapter adapter, ViewGroup parent)
        {
            var rows = new List<string>();
            for (var i = 0; i < (adapter?.Count ?? 0); i++) rows.Add(string.Join(" | ", Texts(adapter.GetView(i, null, parent))));
            return rows;
        }

        private static IEnumerable<string> Texts(View view)
        {
            if (view is TextView text) return new[] { string.IsNullOrEmpty(text.Text) && text.Hint != null ? "(" + text.Hint + ")" : text.Text ?? "" };
            if (view is ViewGroup group) return Enumerable.Range(0, group.ChildCount).SelectMany(i => Texts(group.GetChildAt(i)));
            return Enumerable.Empty<string>();
        }
    }
}
