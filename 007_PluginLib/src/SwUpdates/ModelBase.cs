/*
 * Gives view-model classes a property store keyed by property name, plus PropertyChanged
 * notification. A derived property calls GET or SET with a lambda such as () => Name. The property
 * name is taken from the lambda, the value is read from or written to the cache dictionary, and
 * each SET raises PropertyChanged for that name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace SwUpdates {
    [Serializable]
    public abstract class ModelBase : INotifyPropertyChanged, IDisposable{
        Dictionary<string, object> cache = new Dictionary<string, object>();

        protected T GET<T>(Expression<Func<T>> express) {
            return GetPropertyValue<T>(GetPropertyName<T>(express));
        }

        protected void SET<T>(Expression<Func<T>> express, T obj) {
            SetPropertyValue<T>(GetPropertyName<T>(express), obj);
        }

        protected string GetPropertyName<T>(Expression<Func<T>> express) {
            // The lambda body must be a member access such as () => Name; any other body makes
            // this cast throw InvalidCastException.
            MemberExpression body = (MemberExpression)express.Body;
            if (body == null) {
                throw (new Exception("member Expression"));
            }
            return body.Member.Name;
        }

        protected void SetPropertyValue<T>(string propertyName, T obj) {
            if (cache.ContainsKey(propertyName)) {
                // This is a reference comparison on object, so boxed value types never compare
                // equal; whatever the outcome, Notify below runs, even for an unchanged value.
                if (cache[propertyName] != (object)obj) {
                    cache[propertyName] = (object)obj;
                }
            } else {
                cache.Add(propertyName, (object)obj);
            }

            Notify(propertyName);
        }

        protected T GetPropertyValue<T>(string propertyName) {

            if (cache.ContainsKey(propertyName)) {
                return ((T)cache[propertyName]);
            }

            // A first read stores default(T) so that later reads find the key; a stored value of a
            // different type makes the cast above throw.
            cache.Add(propertyName, default(T));
            return default(T);
        }

        protected void Notify(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName.Trim()));
            }
        }

        public void Dispose() {
        }

        /// <summary>
        /// Handlers are excluded from serialization, so subscribers are not serialized along with
        /// the model.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName) {
            // Copying the delegate to a local avoids a race if the last handler unsubscribes
            // between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
