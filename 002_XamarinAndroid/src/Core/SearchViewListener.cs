/*
 * Adapts an AppCompat SearchView into three C# events: query text changed, query submitted and
 * focus changed. The constructor sets the hint, finds the inner text field and makes it select all
 * on focus, and gets the input method manager. It then subscribes to the view's own events, which
 * re-raise through this object. The query-text and focus listener interface methods raise the same
 * events when the object is called through those interfaces. On each focus change, an optional
 * microphone menu item is hidden while the search has focus and shown again, if there is room,
 * when focus leaves.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.Views.InputMethods;
using Java.Interop;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace XamarinAndroid.Core
{
    public class SearchViewListener : View.IOnFocusChangeListener, SearchView.IOnQueryTextListener, IDisposable
    {
        public InputMethodManager inputMethodManager;
        public SearchViewListener(AppCompatActivity context, SearchView searchView)
        {
            SearchView = searchView;
            SearchView.QueryHint = context.GetString(Resource.String.action_search);
            // search_src_text is the id of the EditText inside the AppCompat SearchView layout,
            // and the cast expects that child to be present.
            SearchEditText = (EditText)searchView.FindViewById(Resource.Id.search_src_text);
            SearchEditText.SetSelectAllOnFocus(true);
            if (inputMethodManager == null)
            {
                inputMethodManager = (InputMethodManager)context.GetSystemService(Android.Content.Context.InputMethodService);
            }
            SearchView.QueryTextChange += SearchView_QueryTextChange;
            SearchView.QueryTextSubmit += SearchView_QueryTextSubmit;
            SearchView.FocusChange += SearchView_FocusChange;
        }

        private void SearchView_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            ShowHideMic(e.HasFocus);
            Console.WriteLine(e.HasFocus);
            FocusChanged?.Invoke(this, e.HasFocus);
        }

        private void SearchView_QueryTextSubmit(object sender, SearchView.QueryTextSubmitEventArgs e)
        {
            QueryTextSubmitted?.Invoke(this, e.NewText);
        }

        private void SearchView_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            QueryTextChanged?.Invoke(this, e.NewText);
        }

        public event EventHandler<string> QueryTextSubmitted;
        public event EventHandler<string> QueryTextChanged;
        public event EventHandler<bool> FocusChanged;

        public EditText SearchEditText { get; }
        public SearchView SearchView { get; }

        public bool IsFocused
        {
            get
            {
                // Reports whether the input method is accepting text from whichever view is
                // currently served, not only from this search view.
                return inputMethodManager.IsAcceptingText;
            }
        }

        public bool SetQuerySubmit { get; set; } = false;

        public void SetQuery(string textInput)
        {
            // With SetQuerySubmit true, the query is also submitted, which raises
            // QueryTextSubmitted through the subscribed event; with the default false, the text is
            // only filled in.
            SearchView.SetQuery(textInput, SetQuerySubmit);
        }

        public void FocusSearch()
        {
            try
            {
                SearchView.FocusSearch(FocusSearchDirection.Up);
                SearchView.GetFocusable();
                SearchView.RequestFocus();
                ShowHideMic(true);
            }
            catch (Exception e)
            {
                // Any failure while moving focus is written to the console and swallowed, so
                // callers never see the exception.
                Console.WriteLine(e);
            }
        }

        public IntPtr Handle => IntPtr.Zero;


        public void Dispose()
        {

        }

        public void Disposed()
        {
        }

        public void DisposeUnlessReferenced()
        {
        }

        public void Finalized()
        {

        }
        public void OnFocusChange(View v, bool hasFocus)
        {
            ShowHideMic(hasFocus);
            FocusChanged?.Invoke(this, hasFocus);
        }

        public IMenuItem Microphone { get; set; }

        public void SetMicrophone(IMenuItem microphone)
        {
            Microphone = microphone;
        }

        public void ShowHideMic(bool focus)
        {
            // A null Microphone makes this method do nothing, so calling it before SetMicrophone
            // has no effect.
            if (Microphone == null)
            {
                return;
            }
            if (focus)
            {
                Microphone.SetShowAsAction(ShowAsAction.Never);
            }
            else
            {
                Microphone.SetShowAsAction(ShowAsAction.IfRoom);
            }
            Console.WriteLine(Microphone + " : " + focus);
        }

        /// <summary>
        /// These peer members satisfy the Java interop interface that the listener interfaces
        /// inherit; they store nothing, and the matching properties keep their default values.
        /// </summary>
        public void SetJniIdentityHashCode(int value)
        {
        }

        public void SetJniManagedPeerState(JniManagedPeerStates value)
        {
        }

        public void SetPeerReference(JniObjectReference reference)
        {
        }

        public void UnregisterFromRuntime()
        {
        }

        public int JniIdentityHashCode { get; }

        public JniObjectReference PeerReference { get; }

        public JniPeerMembers JniPeerMembers { get; }

        public JniManagedPeerStates JniManagedPeerState { get; }

        public bool OnQueryTextChange(string newText)
        {
            QueryTextChanged?.Invoke(this, newText);
            // Returning true tells the SearchView that the listener handled the change.
            return true;
        }

        public bool OnQueryTextSubmit(string newText)
        {
            QueryTextSubmitted?.Invoke(this, newText);
            // Returning true marks the submit as handled, so the SearchView skips its default
            // submit action.
            return true;
        }
    }
}
