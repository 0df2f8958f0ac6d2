// Stand-in for Caliburn.Micro 1.x: property change notification, screens and the conductor,
// with only the members that the shell calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Caliburn.Micro
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyOfPropertyChange(string propertyName)
        {
            Execute.OnUIThread(() =>
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
            });
        }

        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(((MemberExpression)property.Body).Member.Name);
        }
    }

    public interface IScreen : INotifyPropertyChanged
    {
        string DisplayName { get; set; }
        void Activate();
        void Deactivate(bool close);
    }

    public class Screen : PropertyChangedBase, IScreen
    {
        protected static readonly ILog Log = LogManager.GetLog(typeof(Screen));
        private bool m_isInitialized;

        /// <summary>
        /// DisplayName starts as null, and changing it raises no notification; Caliburn.Micro's
        /// Screen starts it at the type's full name and notifies.
        /// </summary>
        public string DisplayName { get; set; }
        public bool IsActive { get; private set; }

        public void Activate()
        {
            if (!m_isInitialized)
            {
                m_isInitialized = true;
                OnInitialize();
            }
            IsActive = true;
        }

        public void Deactivate(bool close)
        {
            IsActive = false;
        }

        /// <summary>Runs on the first activation only.</summary>
        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnViewLoaded(object view)
        {
        }

        internal void ViewLoaded(object view)
        {
            OnViewLoaded(view);
        }
    }

    public class BindableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Raises one Add notification per item, where Caliburn.Micro's AddRange raises a single
        /// Reset after adding them all.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items) Add(item);
        }
    }

    public class Conductor<T> : Screen where T : class
    {
        public class Collection
        {
            public class OneActive : Conductor<T>
            {
                private readonly BindableCollection<T> m_items = new BindableCollection<T>();

                public BindableCollection<T> Items
                {
                    get { return m_items; }
                }
            }
        }
    }
}
