/*
 * Shows a templated control in the adorner layer over an element. The constructor applies the
 * template to the given AdornerContentControl and adds it as the single visual child. The child
 * overrides expose it to WPF, and the measure and arrange overrides size it to the adorned element
 * or to its own desired size. ClearChild drops it, after which layout sees no children.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Adorner that shows a templated AdornerContentControl as its only visual child over the adorned
    /// element. With autoAlignAroundAdornedElement it takes the element's size, otherwise its own size at
    /// the top left.
    /// </summary>
    public class TemplatedAdorner : Adorner
    {
        /// <summary>
        /// Null after ClearChild; every override checks it before use.
        /// </summary>
        private AdornerContentControl _child;
        private readonly bool _autoAlignAroundAdornedElement;

        public TemplatedAdorner(AdornerContentControl adornerContentControl, ControlTemplate template, bool autoAlignAroundAdornedElement)
            : base(adornerContentControl.AdornedElement)
        {
            _child = adornerContentControl;
            _child.Template = template;
            _autoAlignAroundAdornedElement = autoAlignAroundAdornedElement;

            // AddVisualChild sets the parent link, but WPF renders and hit-tests the child only
            // because VisualChildrenCount and GetVisualChild report it.
            AddVisualChild(_child);
        }

        /// <summary>
        /// Detaches the AdornerContentControl from the adorner.
        /// </summary>
        public void ClearChild()
        {
            if (_child != null)
            {
                RemoveVisualChild(_child);
                _child = null;
            }
        }

        protected override int VisualChildrenCount
        {
            // Must agree with GetVisualChild: one child while attached, none after ClearChild.
            get { return _child != null ? 1 : 0; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (_child == null || index != 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            return _child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Without a child the adorner takes no space.
            if (_child == null)
                return new Size();

            if (_autoAlignAroundAdornedElement)
            {
                // The constraint is ignored here; for a 200x30 adorned element the child is
                // measured at, and the adorner reports, 200x30.
                var adornedSize = AdornedElement.RenderSize;
                _child.Measure(adornedSize);
                return adornedSize;
            }

            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_child != null)
            {
                var size = _autoAlignAroundAdornedElement ? AdornedElement.RenderSize : _child.DesiredSize;
                // Rect(size) starts at (0,0), the adorned element's top left in adorner
                // coordinates.
                _child.Arrange(new Rect(size));
            }
            return finalSize;
        }
    }
}
