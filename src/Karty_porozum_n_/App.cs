/*
 * Builds the fade storyboards the pages share: one 300 ms opacity animation bound to a single
 * element, returned unstarted so callers can attach Completed before calling Begin.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Karty_porozumění
{
    public partial class App : Application
    {
        /// <summary>
        /// Note the parameter order: the target value comes first, then the start value.
        /// </summary>
        public static Storyboard animatefade(UIElement obj,double to,double from)
        {
           
           Storyboard story = new Storyboard();

            DoubleAnimation da = new DoubleAnimation();
            da.From = from;
            da.To = to;
            da.Duration = TimeSpan.FromMilliseconds(300);
            story.Children.Add(da);
            Storyboard.SetTarget(da, obj);
            Storyboard.SetTargetProperty(da, new PropertyPath("(UIElement.Opacity)"));
            return story;
            
        }
    }
}
