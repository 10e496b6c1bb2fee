/*
 * Spawns a blood splatter as a single-particle emitter on the shared particle system. The type
 * picks a row of the "bloodsplatter" sheet from sheetPos, and unknown types spawn nothing. The
 * texture is loaded once on first use. The emitter is offset half the splatter width to one side,
 * and that side depends on flip.
 */
using LanneRia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace LanneRia.GameObjects
{
  class Splatter
  {
    static Texture2D splatter;

    /// <summary>
    /// FormSimpleSplatter reads the second to fourth values of each entry as the sheet Y, the width
    /// and the height.
    /// </summary>
    public static readonly Dictionary<int, uint[]> sheetPos = new Dictionary<int, uint[]>()
    {
      { 0, new uint[]{ 0, 0, 27, 27} },
      { 1, new uint[]{ 0, 28, 29, 31} },
      { 2, new uint[]{ 0, 58, 43, 43} },
      { 3, new uint[]{ 0, 102, 43, 43} },
      { 4, new uint[]{ 0, 146, 13, 13} }
  };

    public static void FormSimpleSplatter(int splt_type, Vector2 pos, bool flip, int angle = 0)
    {
      if( !sheetPos.ContainsKey( splt_type ) )
        return;

      int y = ( int )sheetPos[ splt_type ][ 1 ];
      int xsize = ( int )sheetPos[ splt_type ][ 2 ];
      int ysize = ( int )sheetPos[ splt_type ][ 3 ];

      if (splatter == null)
        splatter = ContentBank.instance.GetTexture( "bloodsplatter" );

      if ( !flip )
      {
        // The non-flip case shifts the emitter half a width left and sets the particle's flip
        // flag. Both branches give a 20-update life at double scale.
        ParticleSystem.Get().emitters.Add( new Emitter(splatter, pos - new Vector2(xsize / 2, 0f), 1, xsize, ysize, 4, false, 5, 0, y, new Emission((obj)
    => {
      obj.flip = true;
      obj.life = 20;
      obj.scale = 2f;
      obj.Fire();
    } )) );
      }
      else {
        ParticleSystem.Get().emitters.Add( new Emitter(splatter, pos + new Vector2(xsize / 2, 0f), 1, xsize, ysize, 4, false, 5, 0, y, new Emission((obj)
    => {
      obj.life = 20;
      obj.scale = 2f;
      obj.Fire();
    } )) );  
      }
    }
  }
}
