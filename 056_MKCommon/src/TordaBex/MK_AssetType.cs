/*
 * Its first four members share names and values 0 to 3 with MKCommon.MK_AssetType; kAssetType_Cont
 * adds value 4.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;


using ElvaZo;
using MKCommon;

namespace TordaBex
{
public enum MK_AssetType
{
    kAssetType_Unknown,
    kAssetType_Live,   
    kAssetType_Vod,
    kAssetType_Ad,
    kAssetType_Cont
} 

}
