using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Talneto.ControlX.Entities.ImportProjects
{
    public class AlbeDorProject
    {
        /// <summary>
        /// Key must match the input file exactly. Items are untyped, so System.Text.Json reads each
        /// one as a JsonElement for later processing.
        /// </summary>
        [JsonPropertyName("文件内容#2")]
        public List<object> ProjectContent { get; set; } = new List<object>();
    }


    /// <summary>
    /// Информация о проекте
    /// </summary>
    public class AlbeDorProjectInfo
    {
        /// <summary>
        /// Имя автора
        /// </summary>
        [JsonPropertyName("AuthName")]
        public string Autor { get; set; } = "";

        /// <summary>
        /// Ширина проекта
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Высота проекта
        /// </summary>
        public int Height { get; set; }
    }
}
