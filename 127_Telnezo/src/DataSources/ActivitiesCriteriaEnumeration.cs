using System;
using System.Collections.Generic;
using System.Reflection;
using Telnezo.Common.Model;
using Telnezo.ViewModels;

namespace Telnezo.DataSources
{
    /// <summary>The notifications' criteria (ActivitiesSearchCriteria), in order, each with its display text.</summary>
    public class ActivitiesCriteriaEnumeration : List<EnumContainer>
    {
        public ActivitiesCriteriaEnumeration()
        {
            foreach (ActivitiesSearchCriteria criteria in Enum.GetValues(typeof(ActivitiesSearchCriteria)))
            {
                var description = typeof(ActivitiesSearchCriteria).GetField(criteria.ToString()).GetCustomAttribute<LocalizedDescriptionAttribute>();
                Add(new EnumContainer { EnumValue = (int)criteria, EnumOriginalValue = criteria, EnumDescription = description.Description });
            }
        }
    }
}
