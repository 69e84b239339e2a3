/*
 * An internal class holding only an action type, with no behavior of its own.
 */
using System;
using FenreVo.Model;
using System.Windows;

namespace FenreVo.Model.Library
{
    class ActionMessageHandler
    {
        public ActionType Type { get; internal set; }
    }
}
