/*
 * Names page loading effects; None, value 4, ends the list.
 */
namespace FenreVo.Model.Library
{
     public enum PageLoadEffectType : int
     {
         WhiteBallGlow,
         BlueGlow,
         LightweightRect,
         Inline,
         None
     }

}
