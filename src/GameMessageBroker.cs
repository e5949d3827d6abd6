/*
 * Keeps one UniRx Subject per GameEventType, made on first use. Publish pushes the payload, as
 * object, to every current subscriber. Receive views the same subject, with each payload either
 * cast to T or reduced to Unit.
 */
using System;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// Game-wide messages keyed by GameEventType, each carrying one payload object (or none).
/// </summary>
public static class GameMessageBroker
{
    private static readonly Dictionary<GameEventType, Subject<object>> _subjects = new Dictionary<GameEventType, Subject<object>>();

    public static void Publish(GameEventType type, object data = null)
    {
        GetSubject(type).OnNext(data);
    }

    public static IObservable<T> Receive<T>(GameEventType type)
    {
        // The cast runs for each message, so a payload not of type T throws inside the stream.
        return GetSubject(type).Select(data => (T)data);
    }

    public static IObservable<Unit> Receive(GameEventType type)
    {
        return GetSubject(type).Select(_ => Unit.Default);
    }

    private static Subject<object> GetSubject(GameEventType type)
    {
        Subject<object> subject;
        if (!_subjects.TryGetValue(type, out subject))
        {
            subject = new Subject<object>();
            _subjects.Add(type, subject);
        }
        return subject;
    }
}
