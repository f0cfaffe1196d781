/*
 * Contract for a listener that is told when a swipe down happens.
 */
using Xamarin.Forms;

namespace EventApp
{
    public interface ICustomTouchListener
    {
        void onSwipeDown();
    }    
  
}
