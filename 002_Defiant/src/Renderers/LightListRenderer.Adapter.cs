/*
 * Gives the light list a LightListAdapter built from GetView, BaseCount and an identity mapping of
 * positions.
 */
using Android.Widget;

namespace Defiant.Droid.Renderers
{
    public partial class LightListRenderer
    {
        IListAdapter GetAdapter()
        {
            return new LightListAdapter(position => position, GetView, BaseCount);
        }
    }
}
