/*
 * Two callback signatures: one hands back two doubles, aRFPS and aDFPS, through out parameters,
 * the other takes no arguments.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;

using ElvaZo;
using MKCommon;



namespace MideLia
{
public delegate void _GetDecoderStat(out double aRFPS, out double aDFPS);
public delegate void _StreamClosed();

}
