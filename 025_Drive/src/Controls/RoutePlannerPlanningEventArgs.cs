using System;
using Drive.Controls.Interfaces;

namespace Drive.Controls
{
    /// <summary>
    /// The route planner panel's new planning state.
    /// </summary>
    public class RoutePlannerPlanningEventArgs : EventArgs
    {
        public RoutePlannerPlanningEventArgs(RoutePlannerPlanningState planningState)
        {
            PlanningState = planningState;
        }

        public RoutePlannerPlanningState PlanningState { get; private set; }
    }
}
