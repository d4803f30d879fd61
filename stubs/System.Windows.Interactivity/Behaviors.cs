// Stand-in for the Blend SDK's behaviors (System.Windows.Interactivity): only the members EasiCamera calls.
// A behavior is attached to its element when it is added to Interaction.Behaviors and detached when removed.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Attach and Detach only set AssociatedObject around the hooks, with no checks, unlike the
    /// Blend SDK, which throws when an attached behavior is attached to another element or a
    /// Behavior&lt;T&gt; is attached to an element that is not a T.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject element)
        {
            AssociatedObject = element;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public new T AssociatedObject => (T) base.AssociatedObject;
    }

    /// <summary>
    /// The behaviors of one element.
    /// </summary>
    public class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject _owner;

        public BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(_owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            if (!(element.GetValue(BehaviorsProperty) is BehaviorCollection behaviors))
            {
                behaviors = new BehaviorCollection(element);
                element.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
