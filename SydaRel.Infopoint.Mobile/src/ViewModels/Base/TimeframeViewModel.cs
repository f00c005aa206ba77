/*
 * Wraps a timeframe by copying its fields, and builds a display label from the start and end
 * formatted as "MMM dd hh:mm tt" through GetLocalDateString. The label is computed once, so later
 * changes to Start or End do not update it.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class TimeframeViewModel : Timeframe
    {
        public string TimeframeString { get; set; }

        public TimeframeViewModel(Timeframe timeframe)
        {
            Utils.Copy(timeframe, this);
            TimeframeString = $"{timeframe.Start.GetLocalDateString("MMM dd hh:mm tt")} - {timeframe.End.GetLocalDateString("MMM dd hh:mm tt")}";
        }
    }
}
