using System;
using System.IO;

using OBMETRO.SharedInterfaces;
using OBMETRO.SharedInterfaces.Realization;

using SharedInterfaces.Realization;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Класс для работы с данными обмена MT.
    /// </summary>
    public class MtDatatKeeper
    { 
        /// <summary>Добавляет задание обработки данных.</summary>
        /// <param name="task">The task.</param>
        /// <param name="context">The context.</param>
        public static void AddTaskData(Task task, string context)
        {
            var routePath = GetRoutePath(context);

            // A null path means the settings folder is unusable; the task keeps its previous
            // output path.
            if (routePath == null)
            {
                return;
            }
            
            if (!Directory.Exists(routePath))
            {
                Directory.CreateDirectory(routePath);
            }

            task.outpath = routePath;
        }

        /// <summary>Передает информацию о том, что задача обработки завершена.</summary>
        /// <param name="task">The task.</param>
        public static void DelTaskData(Task task)
        { 
            //УДАЛЯЕМ ИСХОДНЫЕ ДАННЫЕ
            if (Directory.Exists(task.outpath))
            {
                // Deletes the whole output folder recursively, including anything copied into it.
                Directory.Delete(task.outpath, true);
            }
        }

        /// <summary>
        /// Копирует данные задачи для маршрута из папки Планировщика.
        /// </summary>
        /// <param name="routeCode">The route code.</param>
        /// <param name="path">The path.</param>
        public static bool CopyTaskDataForRoute(string routeCode, string path)
        {
            try
            {
                var shedulePath = GetRoutePath(routeCode);

                if (shedulePath == null)
                {
                    return false;
                }
            
                // Nothing prepared for the route reports false, as do copy errors below.
                if (!Directory.Exists(shedulePath))
                    return false;

                ObmetroHelper.CopyDir(shedulePath, path, true);
                // The source folder is removed only after the copy finished without throwing, so
                // prepared data is consumed once.
                Directory.Delete(shedulePath, true);

                return true;
            }
            catch(Exception exception)
            {
                SheduleWorker.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("brasaLix", "ErrorCheckingOrCopingMtData"), exception);
                return false;
            }
        }

        /// <summary>
        /// Удаляет папку с данными обмена MT для маршрута.
        /// </summary>
        /// <param name="routeCode">The route code.</param>
        public static void RemoveTaskDataForRoute(string routeCode)
        {
            var shedulePath = GetRoutePath(routeCode);

            if (shedulePath == null)
            {
                return;
            }
            
            if (Directory.Exists(shedulePath))
            {
                Directory.Delete(shedulePath, true);
            }
        }

        #region helpers

        private static string GetRoutePath(string route)
        {
            string root = SheduleSettings.Instance.MtTaskShedulePath;

            if (string.IsNullOrEmpty(root))
            {
                SheduleWorker.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("brasaLix", "ErrorMtTaskShedulePathNotExists"));
                return null;
            }

            if(!Directory.Exists(root))
            {
                //! Если папки настроек Планировщика не существует: лог и идем домой
                SheduleWorker.Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("brasaLix", "ErrorMtTaskShedulePathNotExists"));
                return null;
            }

            // Prepared data lives under a Preliminary subfolder, created on demand even though the
            // root itself must already exist.
            root = root + "\\Preliminary\\";

            if(!Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
            }

            // The route code becomes a folder name unchanged, so it must be a valid path segment.
            return System.IO.Path.Combine(root, route);
        }

        #endregion
    }
}
