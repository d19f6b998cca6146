using System.Collections.Generic;
using System.IO;
using Core.Utils;

/// <summary>
/// Holds the interests that menu parts register ("on screen X, when trigger T is OP value") and
/// notifies an observer of a met interest on its screen: at once when that screen is shown, else
/// when it is next shown.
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

    /// <summary>
    /// Met interests waiting for their screen to be shown.
    /// </summary>
    private readonly List<KeyValuePair<Observer, Interest>> m_met = new List<KeyValuePair<Observer, Interest>>();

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
                if (interest.trigger == trigger && interest.op == Operator.GREATER && value > interest.value && !m_met.Exists(met => met.Value == interest))
                {
                    m_met.Add(new KeyValuePair<Observer, Interest>(observer, interest));
                }
            }
        }
        NotifyMetOnShownScreen();
    }

    protected override void Update()
    {
        base.Update();
        NotifyMetOnShownScreen();
    }

    private void NotifyMetOnShownScreen()
    {
        UI.Screen shown = MonoSingleton<UI.ScreenManager>.Instance.GetCurrentScreen();
        foreach (KeyValuePair<Observer, Interest> met in m_met.ToArray())
        {
            if (shown != null && shown.name == Path.GetFileName(SpillzScreenManager.ScreenNames[(int)met.Value.screen]))
            {
                m_met.Remove(met);
                met.Key.observerInterface.Notify(met.Value.extra);
            }
        }
    }
}
