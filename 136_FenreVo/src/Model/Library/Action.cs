/*
 * Models an action aimed at a target or target group, with its kind, the animations it runs and
 * the notify messages it carries. A static helper maps the textual action name to ActionType.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Windows.Foundation;

namespace FenreVo.Model.Library
{
    public class Action
    {
        public string Target { get; internal set; }

        public string GroupTarget { get; internal set; }

        public bool SelfIncluded { get; internal set; }

        public ActionType Type { get; internal set; }

        public List<Animation> Animations { get; internal set; }

        public List<Notify> NotifyMessages { get; internal set; }

        /// <summary>
        /// Matches only the exact, case-sensitive strings select, deselect, unselect, show, hide
        /// and transition, and any other value yields ActionType.None. For example, "Show" returns
        /// None because the case differs. A null value throws, because Equals is called on it.
        /// </summary>
        public static ActionType ConvertToActionMessagType(String value)
        {
            if (value.Equals("select"))
            {
                return ActionType.Select;
            }
            else if (value.Equals("deselect"))
            {
                return ActionType.Deselect;
            }
            else if (value.Equals("unselect"))
            {
                return ActionType.Unselect;
            }
            else if (value.Equals("show"))
            {
                return ActionType.Show;
            }
            else if (value.Equals("hide"))
            {
                return ActionType.Hide;
            }
            else if (value.Equals("transition"))
            {
                return ActionType.Transition;
            }

            return ActionType.None;
        }
    }

    /// <summary>
    /// Notify adds no members to Action. It is the element type of NotifyMessages.
    /// </summary>
    public class Notify : Action
    {
    }
}
