using Xamarin.Forms;

namespace EvroRa.Controls
{
    /// <summary>
    /// List cell built in code. The first item bound to it builds its view through InitializeCell;
    /// each later item, when the list reuses the cell, goes through SetupCell instead.
    /// </summary>
    public abstract class FastCell : ViewCell
    {
        private bool _isInitialized;
        private object _originalBindingContext;

        /// <summary>
        /// The visibility property of the views in the cell, for bindings set up in derived cells.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty = VisualElement.IsVisibleProperty;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext == null)
                return;

            if (!_isInitialized)
            {
                InitializeCell();
                _isInitialized = true;
                _originalBindingContext = BindingContext;
            }
            else
            {
                SetupCell(BindingContext != _originalBindingContext);
            }
        }

        /// <summary>
        /// Builds the cell's view and sets View.
        /// </summary>
        protected abstract void InitializeCell();

        /// <summary>
        /// Brings the view up to date for a new BindingContext; isRecycled is true when the cell
        /// now shows another item than the one it was built for.
        /// </summary>
        protected abstract void SetupCell(bool isRecycled);
    }
}
