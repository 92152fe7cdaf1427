// Stand-in for Microsoft.Xaml.Behaviors (not served by any registry here): the attached behaviour
// collection, written from this project's callers (the views attach SpinEditEnterKeyUpdateBehavior
// with b:Interaction.Behaviors).
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// The behaviours of one element: each one added is attached to the element, each one removed
    /// is detached.
    /// </summary>
    public class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> _attached = new();

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            foreach (var behavior in this)
                AttachItem(behavior);
        }

        public void Detach()
        {
            foreach (var behavior in _attached.ToList())
                DetachItem(behavior);
            AssociatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var behavior in _attached.Except(this).ToList())
                DetachItem(behavior);
            foreach (var behavior in this)
                AttachItem(behavior);
        }

        private void AttachItem(Behavior behavior)
        {
            if (AssociatedObject is null || _attached.Contains(behavior))
                return;
            _attached.Add(behavior);
            behavior.Attach(AssociatedObject);
        }

        private void DetachItem(Behavior behavior)
        {
            _attached.Remove(behavior);
            behavior.Detach();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public static class Interaction
    {
        // Registered under another name than Behaviors, so that XAML reaches the collection through
        // GetBehaviors and adds to it instead of setting the property.
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction),
            new PropertyMetadata(null, OnBehaviorsChanged));

        /// <summary>
        /// The element's behaviour collection, made and attached on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors is null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as BehaviorCollection)?.Detach();
            (e.NewValue as BehaviorCollection)?.Attach(d);
        }
    }
}
