/*
 * Builds typed delegates that call a property getter or setter, or an event's add or remove
 * accessor, found by name through reflection. Each method takes either an instance or a Type; a
 * Type means the member is static, and the delegate is then bound with a null target. The accessor
 * found is passed to Delegate.CreateDelegate, which throws if its signature does not match the
 * requested delegate type.
 */
using System;
using System.Reflection;

namespace Zalnodor.Utility
{
    /// <summary>
    /// Delegateに関するUtilityクラス
    /// </summary>
    public static class DelegateUtil
    {
        #region /// --- Property用のDelegate作成

        /// <summary>
        /// プロパティ取得用メソッドのDelegateを作成
        /// </summary>
        /// <typeparam name="T">プロパティの型</typeparam>
        /// <param name="target">targetオブジェクト</param>
        /// <param name="propName">プロパティ名</param>
        /// <returns>Delegateオブジェクト</returns>
        public static FunctionDelegate<T> GetPropertyGetDelegate<T>(object target, string propName)
        {
            // Because any Type argument is read as a static lookup, members of the Type object
            // itself cannot be reached here; a null target throws NullReferenceException at
            // GetType.
            Type type = target as Type;
            if (type != null)
            {
                // 静的プロパティの場合
                target = null;
            }
            else
            {
                type = target.GetType();
            }

            // PropertyInfoオブジェクトを取得
            System.Reflection.PropertyInfo pi = type.GetProperty(propName);
            // Delegateの作成
            return (FunctionDelegate<T>)Delegate.CreateDelegate(typeof(FunctionDelegate<T>), target, pi.GetGetMethod());
        }

        /// <summary>
        /// プロパティ設定用メソッドのDelegateを作成
        /// </summary>
        /// <typeparam name="T">プロパティの型</typeparam>
        /// <param name="target">targetオブジェクト</param>
        /// <param name="propName">プロパティ名</param>
        /// <returns>Delegateオブジェクト</returns>
        public static SubDelegate<T> GetPropertySetDelegate<T>(object target, string propName)
        {
            // GetProperty finds public members only; a missing property or one without a public
            // setter leaves pi or its setter null, and the call below then throws.
            Type type = target as Type;
            if (type != null)
            {
                // 静的プロパティの場合
                target = null;
            }
            else
            {
                type = target.GetType();
            }

            // PropertyInfoオブジェクトを取得
            System.Reflection.PropertyInfo pi = type.GetProperty(propName);
            // Delegateの作成
            return (SubDelegate<T>)Delegate.CreateDelegate(typeof(SubDelegate<T>), target, pi.GetSetMethod());
        }

        #endregion

        #region /// --- Event用のDelegate作成

        /// <summary>
        /// Invoking the returned delegate with a handler subscribes it on the target, as calling
        /// the event's add accessor does.
        /// </summary>
        public static SubDelegate<T> GetEventAddDelegate<T>(object target, string eventName)
        {
            Type type = target as Type;
            if (type != null)
            {
                // 静的イベントの場合
                target = null;
            }
            else
            {
                type = target.GetType();
            }

            // EventInfoオブジェクトを取得
            EventInfo ei = type.GetEvent(eventName);
            // Delegateの作成
            return (SubDelegate<T>)Delegate.CreateDelegate(typeof(SubDelegate<T>), target, ei.GetAddMethod());
        }

        /// <summary>
        /// Same lookup as GetEventAddDelegate but bound to the remove accessor, so invoking it
        /// unsubscribes the handler.
        /// </summary>
        public static SubDelegate<T> GetEventRemoveDelegate<T>(object target, string eventName)
        {
            Type type = target as Type;
            if (type != null)
            {
                // 静的イベントの場合
                target = null;
            }
            else
            {
                type = target.GetType();
            }

            // EventInfoオブジェクトを取得
            EventInfo ei = type.GetEvent(eventName);
            // Delegateの作成
            return (SubDelegate<T>)Delegate.CreateDelegate(typeof(SubDelegate<T>), target, ei.GetRemoveMethod());
        }

        #endregion
    }
}
