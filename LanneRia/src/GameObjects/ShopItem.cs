/*
 * Holds one shop entry's price, item and text, and looks up the item's texture once at
 * construction. Draw does nothing when that lookup returned null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    public class ShopItem
    {
        public int price;
        public ItemEnum item;
        public Texture2D texture;
        public string name;
        public string description;

        public ShopItem(int Price, ItemEnum Item, string Name, string Desc)
        {
            price = Price;
            item = Item;
            description = Desc;
            name = Name;

            texture = FunctionDump.GetItemTextureBasedOnItem(Item);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 pos, Color drawColor)
        {
            if(texture != null)
            {
                spriteBatch.Draw(texture, pos, drawColor);
            }
        }
    }
}
