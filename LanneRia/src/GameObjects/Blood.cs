/*
 * Defines an empty class whose constructor does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    class Blood
    {
        public Blood()
        {

        }
    }
}
