/*
 * Steps through a looping list of war events and turns the event it reaches into a command,
 * wrapped in a notification of the new position.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarTrack : MonoBehaviour
{
    public enum Event
    {
        BadFate,
        SmallEnemy,
        MediumEnemy
    }

    public List<Event> events;

    public int state { get; private set; }

    public Command getCommand()
    {
        // state advances before the lookup, so after Reset(0) the first call uses events[1], and
        // with three events a state of 2 wraps to 0. events must not be empty, because its count
        // is the modulus.
        ++state;
        state %= events.Count;
        Event e = events[state];
        return new NotificationCommand(NotificationSystem.MessageFactory.createMsgWarWheelChange(state), getCommand(e));
    }

    private Command getCommand(Event e)
    {
        switch (e)
        {
            case Event.BadFate:
                return new PlaceBadFateRegionCommand();
            case Event.SmallEnemy:
                return new RegionPlaceEnemyCommand(Card.Type.EnemySmall);
            case Event.MediumEnemy:
                return new RegionPlaceEnemyCommand(Card.Type.EnemyMedium);
        }
        return null;
    }

    public void Reset(int state = 0)
    {
        this.state = state;
    }
}
