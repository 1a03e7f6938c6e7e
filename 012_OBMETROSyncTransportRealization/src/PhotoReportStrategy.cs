using System;
using System.Data;
using System.Globalization;
using System.IO;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    /// <summary>
    /// Стратегия обработки фотоотчетов
    /// </summary>
    internal class PhotoReportStrategy : DataProcessingStrategy
    {
        /// <summary>
        /// Полный путь к файлу обмена
        /// </summary>
        private string _pathFileName;

        #region .ctor

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="transport">Ссылка на экземпляр транспорта</param>
        /// <param name="pathFile">Полный путь к файлу</param>
        public PhotoReportStrategy(SyncTransport transport, string pathFile) : base(transport)
        {
            // Used to build the images folder beside the exchange file.
            _pathFileName = pathFile;
        }

        #endregion .ctor


        #region DataProcessingStrategy Members

        /// <summary>
        /// Обработка DataSet, полученного при десериализации файла данных, полученного
        /// от репликатора (JournalDocuments и др.), перед загрузкой в МК
        /// </summary>
        internal override object ProcessingFromXml(object obj)
        {
            return obj;
        }

        /// <summary>
        /// Обработка по бизнес-правилам DataSet, сформированного из бизнес-объектов
        /// перед маршализацией в XML для передачи на репликатор
        /// (подготовка к выгрузке документов и справочников для репликатора)
        /// </summary>
        internal override object ProcessingToXml(object obj)
        {
            // Only photo reports with an item table are processed; every item row is handled on
            // its own.
            if (((DataSet) obj).Tables["item"] != null)
            {
                string sourcePath;
                string destinationPath;
                int idx;

                foreach (DataRow row in ((DataSet)obj).Tables["item"].Rows)
                {
                    sourcePath = string.Empty;
                    destinationPath = string.Empty;
                    idx = 0;

                    sourcePath = row["photofilename"].ToString();
                    // A missing or empty photofilename fails this check and goes to the else
                    // branch.
                    if (File.Exists(sourcePath))
                    {
                        // Если фото существует, пересохраняем его и записываем измененное имя в транспортный DataSet
                        // Если файл с таким именем уже существует, к имени добавляется "_" + номер
                        string imagePath = Path.GetDirectoryName(_pathFileName) + "\\images" +
                                           Path.GetFileNameWithoutExtension(_pathFileName).Replace("documents", "");
                        // Создаем директорию, в которую буду записаны фотки
                        Directory.CreateDirectory(imagePath);
                        // The target folder is "images" plus the exchange file name without
                        // "documents"; for C:\x\documents_5.xml that gives C:\x\images_5.
                        destinationPath = imagePath + "\\" + Path.GetFileName(sourcePath);
                        // Генерируем новое имя для файла и помещаем его в destinationPath
                        GeneratePhotoFileName(sourcePath, ref destinationPath, ref idx);
                        // Копируем файл по новому пути
                        File.Copy(sourcePath, destinationPath);

                        // Only the bare file name is written back, so the receiver resolves it
                        // relative to the images folder.
                        row["photofilename"] = Path.GetFileName(destinationPath);
                    }
                    else if (_transport.CurrentDeMode != DEMode.Services)
                    {
                        // Если фотографии не существует, подставляем пустую строку
                        row["photofilename"] = "";
                        // In Service mode a missing photo keeps its original path and nothing is
                        // logged.
                        _transport.Log(LogLevel.Debug, ResourcesManager.Instance().GetMember("solriTor", "FileNotFound", true) + sourcePath);
                    }
                }
            }

            return obj;
        }


        /// <summary>
        /// Генерит имя файла для фото отчета
        /// </summary>
        private void GeneratePhotoFileName(string oldPath, ref string newPath, ref int prefix)
        {
            // Recurses until a free name is found: photo.jpg, then photo_1.jpg, photo_2.jpg and so
            // on. The counter always restarts at 0 for each row, so every clash is tried again
            // from _1.
            if (File.Exists(newPath))
            {
                prefix += 1;
                newPath = Path.GetDirectoryName(newPath) + "\\" + Path.GetFileNameWithoutExtension(oldPath) +
                          "_" + prefix.ToString(CultureInfo.InvariantCulture) + Path.GetExtension(newPath);
                GeneratePhotoFileName(oldPath, ref newPath, ref prefix);
            }
        }

        #endregion DataProcessingStrategy Members
    }
}
