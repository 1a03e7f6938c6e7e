using System;
using System.Collections.Generic;

namespace OBMETRO.SharedInterfaces.Realization
{
    public static class Settings
    {
        private static Dictionary<KeyValuePair<Type, string>, IInstanceable> _settings = new Dictionary<KeyValuePair<Type, string>, IInstanceable>();
        private static string lastNodeId = null;

        //данный метод работает только после обращения к нему с конкретным параметром, чтобы  в след. раз без парметра вызать топже экземпляр
        public static T Instance<T>()
        {
            if (lastNodeId == null)
                lastNodeId = string.Empty;
            return Instance<T>(lastNodeId);
        }

        //NodeId на клиенте    
        public static T Instance<T>(long nodeId = 0, DEMode mode = DEMode.None)
        {
            return Instance<T>(nodeId == 0 ? string.Empty : nodeId.ToString(), mode);
        }

        //NodeId на сервере, MachineName на клиенте
        public static T Instance<T>(string nodeId = "", DEMode mode = DEMode.None)
        {
            lastNodeId = nodeId;
            Type t = typeof(T);
            var key = new KeyValuePair<Type, string>(t, nodeId);

            IInstanceable p = null;
            if (!_settings.ContainsKey(key))
            {
                p = (IInstanceable)Activator.CreateInstance(t);
                _settings.Add(key, p.Instance(nodeId, mode));
            }

            p = _settings[key];
            return (T)p;
        }

    }
}
