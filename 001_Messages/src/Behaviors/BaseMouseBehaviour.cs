namespace RaldaZa.Behaviors
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    /// <summary>
    /// Mouse events behaviours
    /// </summary>
    public abstract class BaseMouseBehaviour : Behavior<FrameworkElement>
    {
        /// <inheritdoc/>
        protected override void OnAttached()
        {
            // Mouse handlers are hooked on Loaded rather than here. This way they are active only
            // while the element is loaded and are removed again on Unloaded.
            this.AssociatedObject.Loaded += this.OnLoaded;
            this.AssociatedObject.Unloaded += this.OnUnloaded;
        }

        /// <inheritdoc/>
        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= this.OnLoaded;
            this.AssociatedObject.Unloaded -= this.OnUnloaded;
        }

        /// <summary>
        /// Loaded eventhandler
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Each Loaded adds the handlers once and the matching Unloaded removes them. An
            // element that is loaded and unloaded repeatedly keeps a single subscription.
            this.AssociatedObject.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
            this.AssociatedObject.MouseMove += this.OnMouseMove;
            this.AssociatedObject.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
        }

        /// <summary>
        /// Unloaded eventhandler
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Overrides of OnLoaded and OnUnloaded must call the base method, or the mouse
            // handlers are never attached or never removed.
            this.AssociatedObject.MouseLeftButtonDown -= this.OnMouseLeftButtonDown;
            this.AssociatedObject.MouseMove -= this.OnMouseMove;
            this.AssociatedObject.MouseLeftButtonUp -= this.OnMouseLeftButtonUp;
        }

        /// <summary>
        /// MouseLeftButtonDown eventhandler
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">MouseButtonEventArgs</param>
        protected abstract void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e);

        /// <summary>
        /// MouseMove eventhandler
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">MouseEventArgs</param>
        protected abstract void OnMouseMove(object sender, MouseEventArgs e);

        /// <summary>
        /// MouseLeftButtonUp eventhandler
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">MouseButtonEventArgs</param>
        protected abstract void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e);
    }
}
