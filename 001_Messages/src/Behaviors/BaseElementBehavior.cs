namespace RaldaZa.Behaviors
{
    using System.Windows;

    /// <summary>
    /// Mouse events behaviours of an element that call back a method of its view model
    /// </summary>
    public abstract class BaseElementBehavior : BaseMouseBehaviour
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
            // Registered with no default value, so this reads null until a binding or XAML sets
            // it; derived behaviours get the name through here.
            get { return (string)this.GetValue(CallBackMethodProperty); }
            set { this.SetValue(CallBackMethodProperty, value); }
        }
    }
}
