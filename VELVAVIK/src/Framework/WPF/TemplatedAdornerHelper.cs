/*
 * Shows a templated control as an adorner over a FrameworkElement and removes it again; the caller
 * holds the current adorner through a get and a save delegate, and both methods must share them.
 * ShowAdorner picks an adorner layer, hides any saved adorner, wraps a new AdornerContentControl
 * in a TemplatedAdorner, saves it and adds it. It then watches the control's visibility, taking
 * the adorner off its layer on hide and calling ShowAdorner again on show.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace VELVAVIK.Framework.WPF
{
	/// <summary>
	/// Shows templatedControl with optionalDataContext over FrameworkElement<para/>
	/// ControlTemplate should contain AdornerContentControl! 
	/// </summary>
	public static class TemplatedAdornerHelper
	{
		#region methods
		public static void ShowAdorner(FrameworkElement control, Func<ControlTemplate> getControlTemplateMethod, Func<TemplatedAdorner> getSavedAdornerMethod, Action<TemplatedAdorner> saveAdornerMethod, bool skipUserControlAdornerDecorator = false, bool autoAlignAroundAdornedElement = false, Func<object> alternativeAdornerDataContext = null, Func<bool> showingCondition = null, bool useWindowAdornerLayer = false)
		{
			ControlInitializationHelper.DoWhenLoaded(control, () =>
			{
				if (showingCondition == null || showingCondition())
				{
					ControlTemplate template = getControlTemplateMethod();
					var adornerLayer = AdornerLayer.GetAdornerLayer(control);
					if (useWindowAdornerLayer)
					{
						FindWindowAdornerLayer(ref adornerLayer);
					}
					if (skipUserControlAdornerDecorator)
					{
						HandleSpecialControls(ref adornerLayer);
					}
					// With no layer nothing is shown, and any saved adorner is left as it is.
					if (adornerLayer == null)
					{
						return;
					}
					var adorner = getSavedAdornerMethod();
					// A saved adorner is hidden and the slot cleared first, so repeated calls
					// replace the adorner rather than stacking a second one.
					if (adorner != null)
					{
						HideAdorner(control, getSavedAdornerMethod, saveAdornerMethod, skipUserControlAdornerDecorator, useWindowAdornerLayer);
						adorner = null;
					}
					// With a null template the method returns after that hide, so showing with no
					// template only hides.
					if (adorner == null && template != null)
					{
						var adorningControl = new AdornerContentControl(control) { IsTabStop = false, Template = template };
						if (alternativeAdornerDataContext != null)
						{
							adorningControl.DataContext = alternativeAdornerDataContext();
						}
						adorner = new TemplatedAdorner(adorningControl, template, autoAlignAroundAdornedElement);
						saveAdornerMethod(adorner);
					}
					else
					{
						return;
					}
					if (adornerLayer.GetAdorners(control) == null || !adornerLayer.GetAdorners(control).Contains(adorner))
					{
						adornerLayer.Add(adorner);
					}
					//if adorner should not be visible if orign control not visible
					ControlInitializationHelper.DoWhenVisible(control, () =>
					{
						DependencyPropertyChangedEventHandler isVisibleChangedHandler = null;
						// The handler is declared before it is assigned so the lambda can remove
						// itself. It detaches once this adorner is no longer the saved one (hidden
						// or replaced by the caller), and on show, because ShowAdorner attaches a
						// fresh handler. On hide it only takes the adorner off the layer, keeps it
						// saved and stays attached to catch the next show.
						isVisibleChangedHandler = (s, e) =>
						{
							if (getSavedAdornerMethod() != adorner)
							{
								control.IsVisibleChanged -= isVisibleChangedHandler;
							}
							else if ((bool)e.NewValue)
							{
								control.IsVisibleChanged -= isVisibleChangedHandler;
								ShowAdorner(control, getControlTemplateMethod, getSavedAdornerMethod, saveAdornerMethod, skipUserControlAdornerDecorator, autoAlignAroundAdornedElement, alternativeAdornerDataContext, showingCondition, useWindowAdornerLayer);
							}
							else
							{
								(VisualTreeHelper.GetParent(adorner) as AdornerLayer)?.Remove(adorner);
							}
						};
						control.IsVisibleChanged += isVisibleChangedHandler;
					});
				}
			});
		}
		/// <summary>
		/// Looks first for the layer that actually holds the adorner, its visual parent, and falls
		/// back to the search ShowAdorner uses only if that fails, so an adorner placed in a
		/// window-level or outer layer is still found.
		/// </summary>
		public static void HideAdorner(FrameworkElement control, Func<TemplatedAdorner> getSavedAdornerMethod, Action<TemplatedAdorner> saveAdornerMethod, bool skipUserControlAdornerDecorator = false, bool useWindowAdornerLayer = false)
		{
			var adorner = getSavedAdornerMethod();
			var adornerLayer = adorner != null ? VisualTreeHelper.GetParent(adorner) as AdornerLayer : null;
			if (adornerLayer == null)
			{
				adornerLayer = AdornerLayer.GetAdornerLayer(control);
				if (useWindowAdornerLayer)
				{
					FindWindowAdornerLayer(ref adornerLayer);
				}
				if (skipUserControlAdornerDecorator)
				{
					HandleSpecialControls(ref adornerLayer);
				}
			}
			if (adorner != null && adornerLayer != null)
			{
				adorner.ClearChild();
				adornerLayer.Remove(adorner);
			}
			// The slot is cleared even when nothing was removed; a visibility handler from
			// ShowAdorner sees the change on its next event and detaches.
			saveAdornerMethod(null);
		}
		/// <summary>
		/// Starting from a layer owned by a UserControlAdornerDecorator, steps to the decorator's
		/// parent and takes the next layer above, repeating while that layer is also owned by one.
		/// For example, two nested such decorators inside a plain AdornerDecorator end on the plain
		/// decorator's layer. Running out of ancestors leaves the ref null.
		/// </summary>
		private static void HandleSpecialControls(ref AdornerLayer adornerLayer)
		{
			if (adornerLayer == null)
			{
				return;
			}

			var parent = VisualTreeHelper.GetParent(adornerLayer);

			if (parent is UserControlAdornerDecorator)
			{
				while (parent is UserControlAdornerDecorator)
				{
					parent = VisualTreeHelper.GetParent(parent);
					adornerLayer = AdornerLayer.GetAdornerLayer((Visual)parent);
					parent = adornerLayer != null ? VisualTreeHelper.GetParent(adornerLayer) : null;
				}
			}
			if (parent is ScrollContentPresenter && VisualTreeHelper.GetParent(parent) is AdornerDecorator)
			{
				adornerLayer = AdornerLayer.GetAdornerLayer((ScrollContentPresenter)parent);
			}
		}
		/// <summary>
		/// Climbs layer by layer until one is owned by a WindowControlAdornerDecorator, and only
		/// then replaces the ref. If none is found, the ref keeps its starting layer and false is
		/// returned, which both callers ignore.
		/// </summary>
		private static bool FindWindowAdornerLayer(ref AdornerLayer adornerLayer)
		{
			if (adornerLayer == null)
			{
				return false;
			}
			var windowAdornerLayer = adornerLayer;
			var parent = VisualTreeHelper.GetParent(windowAdornerLayer);

			while (!(parent is WindowControlAdornerDecorator) && parent != null)
			{
				parent = VisualTreeHelper.GetParent(parent);
				if(parent == null)
				{
					break;
				}
				windowAdornerLayer = AdornerLayer.GetAdornerLayer((Visual)parent);
				parent = windowAdornerLayer != null ? VisualTreeHelper.GetParent(windowAdornerLayer) : null;
			}

			if (parent is WindowControlAdornerDecorator)
			{
				adornerLayer = windowAdornerLayer;
				return true;
			}
			return false;
		}
		#endregion
	}
}
