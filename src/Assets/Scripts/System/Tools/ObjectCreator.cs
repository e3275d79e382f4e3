using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    /// <summary>
    /// Класс для создания игровых объектов.
    /// </summary>
    /// <typeparam name="T">Тип игрового объекта.</typeparam>
    public class ObjectCreator<T> : MonoBehaviour where T : UnityEngine.Object
    {
        #region Vars

        /// <summary>
        /// Caches loaded prefab assets by resource path, not instances, so every call still creates
        /// a new copy. This is a static field of a generic class, so each T has its own cache.
        /// Being referenced here also keeps these prefabs from being freed by
        /// Resources.UnloadUnusedAssets.
        /// </summary>
        private static Dictionary<string, GameObject> m_poolObject = new Dictionary<string, GameObject>();

        #endregion

        #region Creation

        /// <summary>
        /// Создание игрового объекта.
        /// </summary>
        /// <returns>Созданный объект.</returns>
        public static T Create(string pathObject, Transform parent)
        {
            GameObject resObj;

            if (m_poolObject.ContainsKey(pathObject))
            {
                resObj = m_poolObject[pathObject];
            }
            else
            {
                resObj = Resources.Load(pathObject) as GameObject;

                // A failed load is not cached, so a missing path calls Resources.Load again on
                // every request.
                if (resObj == null)
                    return default(T);

                m_poolObject.Add(pathObject, resObj);
            }

            // When the clone has no T component the result is null, but the clone stays in the
            // scene under parent.
            return GameObject.Instantiate(resObj, parent).GetComponent<T>();
        }

        /// <summary>
        /// Создаёт игровой объект.
        /// </summary>
        /// <param name="pathObject">Путь к ресурсам.</param>
        /// <param name="parent">"Трансформ" родительского объекта.</param>
        /// <returns>Созданный игровой объект.</returns>
        public static GameObject CreateGameObject(string pathObject, Transform parent)
        {
            GameObject resObj;

            if (m_poolObject.ContainsKey(pathObject))
            {
                resObj = m_poolObject[pathObject];
            }
            else
            {
                resObj = Resources.Load(pathObject) as GameObject;

                if (resObj == null)
                    return null;

                m_poolObject.Add(pathObject, resObj);
            }

            return GameObject.Instantiate(resObj, parent);
        }

        /// <summary>
        /// Создаёт игровой объект
        /// </summary>
        /// <param name="pathObject">Путь к ресурсам.</param>
        /// <returns>Созданный игровой объект.</returns>
        public static GameObject CreateGameObject(string pathObject)
        {
            GameObject resObj;

            if (m_poolObject.ContainsKey(pathObject))
            {
                resObj = m_poolObject[pathObject];
            }
            else
            {
                resObj = Resources.Load(pathObject) as GameObject;

                if (resObj == null)
                    return null;

                m_poolObject.Add(pathObject, resObj);
            }

            return GameObject.Instantiate(resObj);
        }

        /// <summary>
        /// Создание игрового объекта.
        /// </summary>
        /// <returns>Созданный объект.</returns>
        public static T Create(string pathObject)
        {
            GameObject resObj;

            if (m_poolObject.ContainsKey(pathObject))
            {
                resObj = m_poolObject[pathObject];
            }
            else
            {
                resObj = Resources.Load(pathObject) as GameObject;

                if (resObj == null)
                    return default(T);

                m_poolObject.Add(pathObject, resObj);
            }

            return GameObject.Instantiate(resObj).GetComponent<T>();
        }

        #endregion

        #region Destroy

        /// <summary>
        /// Уничтожает игровой объект.
        /// </summary>
        /// <param name="obj">Игровой объект для уничтожения.</param>
        /// <param name="needUnloadAssets">Нужно ли выгружать из памяти неиспользуемые ресурсы?</param>
        public static void DestroyObjects(T obj, bool needUnloadAssets)
        {
            // Destroy is deferred to the end of the frame, so obj still exists when
            // UnloadUnusedAssets is called.
            DestroyObject(GetDestroyTarget(obj));

            if (needUnloadAssets)
                Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Уничтожает игровой объект.
        /// </summary>
        /// <param name="obj">Игровой объект для уничтожения.</param>
        public static void DestroyObjects(T obj)
        {
            Destroy(GetDestroyTarget(obj));
        }

        /// <summary>
        /// Возвращает игровой объект компонента, иначе сам объект.
        /// </summary>
        private static UnityEngine.Object GetDestroyTarget(T obj)
        {
            Component component = obj as Component;
            return component != null ? (UnityEngine.Object)component.gameObject : obj;
        }

        /// <summary>
        /// Уничтожает игровой объект.
        /// </summary>
        /// <param name="obj">Игровой объект для уничтожения.</param>
        /// <param name="time">Через какое количество секунд выполнить уничтожение.</param>
        public static void DestroyObjects(T obj, float time)
        {
            Timer countdown = new Timer();
            // Nothing is destroyed during this call. obj is captured and destroyed only when Timer
            // invokes the delegate.
            countdown.Init(time, delegate
            {
                DestroyObject(GetDestroyTarget(obj));
            });
        }

        /// <summary>
        /// Уничтожает игровой объект и выполняет действия после уничтожения.
        /// </summary>
        /// <param name="obj">Игровой объект для уничтожения.</param>
        /// <param name="time">Через какое количество секунд выполнить уничтожение.</param>
        /// <param name="onFinish">Действия выполняющиеся после уничтожения.</param>
        public static void DestroyObjects(T obj, float time, Action onFinish)
        {
            Timer timer = new Timer();
            timer.Init(time, delegate
            {
                DestroyObject(GetDestroyTarget(obj));

                // onFinish is optional. It runs in the same frame that destruction was requested,
                // so obj has not yet been removed.
                if (onFinish != null)
                    onFinish();
            });
        }

        #endregion
    }
}
