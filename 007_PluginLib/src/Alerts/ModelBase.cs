/*
 * Stores property values in a dictionary keyed by name and raises PropertyChanged whenever one is
 * set. A derived class passes a lambda such as () => Title to GET or SET. GetPropertyName pulls
 * the member name out of that expression tree, and the name becomes both the cache key and the
 * name carried by the event. For properties handled this way the value lives only in the cache, so
 * the name is its sole identity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Alerts
{
    /// <summary>
    /// Class handles INotifyPropertyChanged implementation
    /// </summary>
    public abstract class ModelBase : INotifyPropertyChanged, IDisposable
    {
        #region Data

        private Dictionary<String, object> cache = new Dictionary<String, object>();

        #endregion

        #region Methods

        #region GET

        protected T GET<T>(System.Linq.Expressions.Expression<Func<T>> express)
        {
            var propertyName = GetPropertyName<T>(express);
            return GetPropertyValue<T>(propertyName);
        }

        #endregion

        #region SET

        protected void SET<T>(System.Linq.Expressions.Expression<Func<T>> express, T obj)
        {
            var propertyName = GetPropertyName<T>(express);
            SetPropertyValue<T>(propertyName, obj);
        }

        #endregion

        #region GetPropertyName

        protected string GetPropertyName<T>(Expression<Func<T>> express)
        {
            // Only a direct member access qualifies. A body such as () => a + b is not a
            // MemberExpression and throws here.
            var memberEx = express.Body as MemberExpression;
            if (null == memberEx)
                throw new Exception("member Expression");
            return memberEx.Member.Name;
        }

        #endregion

        #region SetPropertyValue

        protected void SetPropertyValue<T>(String propertyName, T obj)
        {
            if (cache.ContainsKey(propertyName))
            {
                // This compares references. Two boxed value types are always different objects, so
                // value-type properties are replaced on every set. Notify below runs whether or
                // not the value changed.
                if (cache[propertyName] != (object)obj)
                    cache[propertyName] = obj;
            }
            else
                cache.Add(propertyName, obj);
            Notify(propertyName);
        }

        #endregion

        #region GetPropertyValue

        protected T GetPropertyValue<T>(String propertyName)
        {
            // A miss stores default(T), so later reads hit the cache. If the stored object is not
            // a T, the cast throws InvalidCastException.
            if (cache.ContainsKey(propertyName)) return (T)cache[propertyName];
            else
            {
                cache.Add(propertyName, default(T));
                return default(T);
            }
        }

        #endregion

        #region Notify

        protected void Notify(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName.Trim()));
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
        }

        #endregion

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
