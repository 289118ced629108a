// Stand-in for System.Windows.Interactivity's Behavior<T>: a piece of behaviour attached to one element, which it reaches
// through AssociatedObject between OnAttached and OnDetaching.
namespace System.Windows.Interactivity
{
    /// <summary>
    /// Behaviour of an element of type T.
    /// </summary>
    public abstract class Behavior<T> : DependencyObject
        where T : DependencyObject
    {
        /// <summary>
        /// Gets the element the behaviour is attached to; null when detached.
        /// </summary>
        protected T AssociatedObject { get; private set; }

        /// <summary>
        /// Attaches the behaviour to the element.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            this.AssociatedObject = (T)dependencyObject;
            this.OnAttached();
        }

        /// <summary>
        /// Detaches the behaviour from its element.
        /// </summary>
        public void Detach()
        {
            if (this.AssociatedObject == null)
            {
                return;
            }

            this.OnDetaching();
            this.AssociatedObject = null;
        }

        /// <summary>
        /// Called once attached: hook the element's events here.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called before detaching: unhook the element's events here.
        /// </summary>
        protected virtual void OnDetaching()
        {
        }
    }
}
