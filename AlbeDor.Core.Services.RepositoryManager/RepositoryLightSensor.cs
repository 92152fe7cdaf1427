/*
 * Represents a light sensor that carries only the shared base fields. FromXml offers every param
 * to the base reader and ignores names it does not know. ToXml writes just the four base params
 * under a RepositoryLightSensor element, and Clone copies those base fields into a new instance.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using System.Xml.Linq;

namespace AlbeDor.Core.Services.RepositoryManager
{
	/// <summary>
	/// 储存库光照传感器
	/// </summary>
	public class RepositoryLightSensor : RepositoryItem, ISaveLoadXml
	{
		public void FromXml(XElement xElement)
		{
			var paramNodes = xElement.Elements("param");
			foreach (var paramNode in paramNodes)
			{
				var paramName = XmlHelper.GetName(paramNode);
				SetBaseDataFromXml(paramNode, paramName);
			}
		}

		public XElement ToXml()
		{
			var element = new XElement("RepositoryLightSensor");
			element.Add(AddBaseDataToXml());
			return element;
		}

		public override RepositoryItem Clone()
		{
			RepositoryLightSensor repositoryLightSensor = new RepositoryLightSensor();
			CopyBaseData(repositoryLightSensor);
			return repositoryLightSensor;
		}
	}
}
