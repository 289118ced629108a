namespace RaldaZa.Behaviors
{
    using System.Windows.Input;

    /// <summary>
    /// Detect changes behavior
    /// </summary>
    public class ChangeDetectionBehavior : BaseElementBehavior
    {
        private bool mouseDown = false;

        /// <inheritdoc/>
        protected override void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.mouseDown = true;
        }

        /// <inheritdoc/>
        protected override void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.mouseDown = false;
        }

        /// <inheritdoc/>
        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            // The callback runs at most once per press. The first move after a left button down
            // runs it, and later moves wait for the next press.
            if (this.mouseDown)
            {
                // Invoke the callback method after the mouse was down
                // The DataContext of the AssociatedObject is the ViewModel and CallBackMethod names the method to invoke on it
                var method = this.AssociatedObject.DataContext.GetType().GetMethod(this.CallBackMethod.ToString());
                // A missing method is skipped without error. Invoke passes no arguments, so the
                // named method must take none.
                if (method != null)
                {
                    method.Invoke(this.AssociatedObject.DataContext, null);
                }

                this.mouseDown = false;         // reset mouse
            }
        }
    }
}
