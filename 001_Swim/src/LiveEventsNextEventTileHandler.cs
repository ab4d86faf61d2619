/*
 * Shows a tile announcing the next upcoming live event, with a countdown. SetEvent picks the event
 * from the controller's list and stores its start time. It then sets up backgrounds and texts
 * through SetUpTileComponents. Update rewrites the countdown every frame and calls RefreshTile
 * once the stored start time is reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventsNextEventTileHandler : LiveEventsTileHandler
{
    [Header("NextEventTile Elements")]
    public Text StartsInText;
    public Text InfoText;
    /// <summary>
    /// Set to long.MaxValue when there is no upcoming event, so Update never triggers a refresh.
    /// </summary>
    long _nextEventStartTimestamp;
    string _startsInLocText;

    void Update()
    {
        var timeForCountDown = LiveEventsController.Instance.getRemainingTimeOfCurrentEvent();
        StartsInText.text=string.Format("{0} {1}", this._startsInLocText, Utils.timeInSecondsToDHMS(timeForCountDown, 4, true));
        if(Utils.getSystemTimestamp() >= _nextEventStartTimestamp){
            RefreshTile();
        }
    }

    protected override void SetUpTileComponents(bool DoNotCheckLiveEventsCompletionStatus = false)
    {
        // The event type selects the background handler and render texture index: HORDE uses index
        // 0, BOSSFIGHT uses 1, and any other type uses the custom handler with 0.
        if(this._liveEvent.eventType == "HORDE"){
            this.LiveEventsAllBackgroundsHandlerRef = LiveEventsPanelHandlerReference.HordeBackgroundsHandler;
            this.AdditionalRenderTextureIndexToUse = 0;
        }
        else if(this._liveEvent.eventType == "BOSSFIGHT"){
            this.LiveEventsAllBackgroundsHandlerRef = LiveEventsPanelHandlerReference.BossFightsBackgroundsHandler;
            this.AdditionalRenderTextureIndexToUse = 1;
        }
        else{
			this.LiveEventsAllBackgroundsHandlerRef = LiveEventsPanelHandlerReference.CustomEventBackgroundsHandler;
            this.AdditionalRenderTextureIndexToUse = 0;
        }

        // Always passes true for DoNotCheckLiveEventsCompletionStatus, whatever argument this
        // override received.
        base.SetUpTileComponents(true);
        TypeTitleText.text = Localizer.text("TOMMOROW_IN_EVENTS");
        InfoText.text = Localizer.text(this._liveEvent.eventType + "_TOMMOROW_DESCRIPTION");

        // This prefix is wrapped in rich-text colour tags, and Update prepends it to the formatted
        // countdown.
        this._startsInLocText = "<color=orange>"+Localizer.text(this._liveEvent.eventType + "_TOMMOROW_STARTS_IN")+"</color>";
    }
    public override String GetTittle(int eventLevel){
        return Localizer.text("TOMMOROW_IN_EVENTS");
    }

    public override void SetEvent(LiveEvent liveEvent, LiveEventsPanelHandler LiveEventsPanelHandlerReferenceToSet, int inIndex){
        
        this.LiveEventsPanelHandlerReference = LiveEventsPanelHandlerReferenceToSet;
        
        LiveEvent nextLiveEvent = null; 
        List<LiveEvent> allLiveEvents = LiveEventsController.Instance.getEvents(false);
        var cTime = Utils.getSystemTimestamp(); 

        // The loop keeps the last future event in list order, but it stops at the first future
        // event whose weapon requirements are not met, and that event is chosen. For example, with
        // future events A (met), B (unmet) and C, B is chosen.
        for(int i = 0; i < allLiveEvents.Count; i++)
        {
            var el = allLiveEvents[i]; 
            if(el.startTimestamp > cTime){
                nextLiveEvent = el; 

                if (!LiveEventsController.Instance.isWeaponRequirementsMet(nextLiveEvent))
                    break; 
            }
        }
        
        this._liveEvent = nextLiveEvent; 
        if (nextLiveEvent == null)
        {
            this._nextEventStartTimestamp = long.MaxValue;
            return;
        }
        this._nextEventStartTimestamp = nextLiveEvent.startTimestamp;  
        this.SetUpTileComponents(false);
    }
}
