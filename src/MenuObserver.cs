using System.Collections.Generic;
using Core.Utils;

/// <summary>
/// Holds the interests that menu parts register ("on screen X, when trigger T is OP value") and
/// notifies an observer when a fired trigger meets one of its interests.
/// </summary>
public class MenuObserver : MonoSingleton<MenuObserver>
{
    public enum Triggers
    {
        TIMES_HIGHSCORE_BEATEN,
        COMPLETED_CHALLENGE,
    }

    public interface IDelegate
    {
        void Notify(object data);
    }

    public class Interest
    {
        public ScreenID screen;
        public Triggers trigger;
        public Operator op;
        public int value;
        public object extra;
    }

    public class Observer
    {
        public string name;
        public Interest[] interests;
        public IDelegate observerInterface;
    }

    /// <summary>
    /// Observers by name, so registering again under the same name replaces the earlier interests.
    /// </summary>
    private readonly Dictionary<string, Observer> m_observers = new Dictionary<string, Observer>();

    public static Interest GenerateInterest(ScreenID screen, Triggers trigger, Operator op, int value, object extra)
    {
        return new Interest { screen = screen, trigger = trigger, op = op, value = value, extra = extra };
    }

    public void RegisterInterests(Observer observer)
    {
        m_observers[observer.name] = observer;
    }

    public void FireTrigger(Triggers trigger, int value)
    {
        foreach (Observer observer in new List<Observer>(m_observers.Values))
        {
            foreach (Interest interest in observer.interests)
            {
                if (interest.trigger == trigger && interest.op == Operator.GREATER && value > interest.value)
                {
                    observer.observerInterface.Notify(interest.extra);
                }
            }
        }
    }
}
