/*
 * Plain data for one subweapon. Debug.Subs fills count up to countMax and sets visibleInInventory.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
	public class SubWeapon
	{
		public ItemEnum sub;
		public Texture2D subTexture;
		public int count;
		public int countMax;
		public Action<Player> action;
		public string description;
		public string name;
		public bool visibleInInventory;
		public int cooldown;
		public uint lastUse;
	}
}
