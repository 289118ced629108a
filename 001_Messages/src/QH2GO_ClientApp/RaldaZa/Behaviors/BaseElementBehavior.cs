namespace RaldaZa.Behaviors
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    /// <summary>
    /// Mouse events behaviours of an element that call back a method of its view model
    /// </summary>
    public abstract class BaseElementBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The callback method property
        /// </summary>
        public static readonly DependencyProperty CallBackMethodProperty =
            DependencyProperty.Register(nameof(CallBackMethod), typeof(string), typeof(BaseElementBehavior));

        /// <summary>
        /// Name of the method of the view model (the DataContext of the element) to call back
        /// </summary>
        public string CallBackMethod
        {
            get { return (string)this.GetValue(CallBackMethodProperty); }
            set { this.SetValue(CallBackMethodProperty, value); }
        }

        /// <inheritdoc/>
        protected override void OnAttached()
        {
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
