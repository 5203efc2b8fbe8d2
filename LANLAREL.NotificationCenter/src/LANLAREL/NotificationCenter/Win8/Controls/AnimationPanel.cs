using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LANLAREL.UI;

namespace LANLAREL.NotificationCenter.Win8.Controls
{
    public class AnimationPanel : Panel
    {
        // Default Duration for Y animation when children are moved
        Duration defDuration;
        /// <summary>
        /// Used when the configured value does not parse or is not positive, in milliseconds.
        /// </summary>
        double slideUpDurTime = 300;

        public AnimationPanel()
        {
            double times = 0;
            if (double.TryParse(Configuration.SlideUpDueTime, out times) && times > 0)
            {
                slideUpDurTime = times;
            }
            defDuration = new Duration(TimeSpan.FromMilliseconds(slideUpDurTime));
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size totalChildrenSize = new Size();
            foreach (UIElement child in InternalChildren)
            {
                //  Measure the child with the given availableSize
                child.Measure(new Size(availableSize.Width, availableSize.Height));

                // Sum all the child's desired heights to determine this panel's desired height
                totalChildrenSize.Height += child.DesiredSize.Height;
                // Get the widest desired size width so the panel can be big enough to hold the widest chlid
                totalChildrenSize.Width = Math.Max(totalChildrenSize.Width, child.DesiredSize.Width);
            }

            return totalChildrenSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Point nextPosition = new Point();
            foreach (UIElement child in InternalChildren)
            {
                // Every child is arranged at the origin; its vertical place comes only from the
                // render transform.
                child.Arrange(new Rect(new Point(), new Size(finalSize.Width, child.DesiredSize.Height)));

                TranslateTransform trans = child.RenderTransform as TranslateTransform;
                // If the existing transform doesn't exist or isn't a TranslateTransform instance, replace it with a new TranslateTransform
                if (trans == null)
                {
                    // A new transform starts at the target position, so a first layout does not
                    // animate.
                    trans = new TranslateTransform()
                    {
                        Y = nextPosition.Y,
                    };
                    child.RenderTransform = trans;
                }

                // If the child is not at its position, we were probably asked to re-arrange our children because one has gotten smaller
                // or one was inserted above it. We animate it smoothly from where it is into its position.
                if (trans.Y != nextPosition.Y)
                {
                    trans.BeginAnimation(TranslateTransform.YProperty,
                        new DoubleAnimation(nextPosition.Y, defDuration));
                }

                // Uses the rendered height, which can differ from the desired height used in
                // measuring.
                nextPosition.Y += child.RenderSize.Height;
            }

            return finalSize;
        }
    }
}
