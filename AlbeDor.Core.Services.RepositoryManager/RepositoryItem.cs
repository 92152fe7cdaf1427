/*
 * Base class for repository items. It holds Id, Name, DateAdded and PrimitiveDataPath and gives
 * subclasses three helpers for them: one reads a field from a named param element, one writes all
 * four as param elements, and one copies them into another instance. Each subclass's FromXml
 * offers every param to SetBaseDataFromXml first and handles the name itself only when that
 * returns false. ResourcesFolderPath is not touched by any of the three helpers.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Serialization;
using System;
using System.Xml.Linq;

namespace AlbeDor.Core.Services.RepositoryManager
{
	/// <summary>
	/// 储存库物体
	/// </summary>
	public abstract class RepositoryItem
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public DateTime DateAdded { get; set; }
		public string ResourcesFolderPath { get; set; }
		public string PrimitiveDataPath { get; set; }

		/// <summary>
		/// Returns true only when paramName exactly matches one of the four base names
		/// (case-sensitive) and the property was set. new Guid and DateTime.Parse throw on badly
		/// formatted text.
		/// </summary>
		protected bool SetBaseDataFromXml(XElement xElement, string paramName)
		{
			if (paramName.Equals("Id"))
			{
				Id = new Guid(XmlHelper.GetValue(xElement));
				return true;
			}
			else if (paramName.Equals("Name"))
			{
				Name = XmlHelper.GetValue(xElement);
				return true;
			}
			else if (paramName.Equals("DateAdded"))
			{
				DateAdded = DateTime.Parse(XmlHelper.GetValue(xElement));
				return true;
			}
			else if (paramName.Equals("PrimitiveDataPath"))
			{
				PrimitiveDataPath = XmlHelper.GetValue(xElement);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the four param elements as an object array, so a caller can hand the whole set
		/// to XElement.Add in one call.
		/// </summary>
		protected object[] AddBaseDataToXml()
		{
			return new object[] {
				XmlHelper.GetParamXElement("Id", Id.ToString()),
				XmlHelper.GetParamXElement("Name", Name),
				XmlHelper.GetParamXElement("DateAdded", Helper.DateTimeToString(DateAdded)),
				XmlHelper.GetParamXElement("PrimitiveDataPath", PrimitiveDataPath)
			};
		}
		protected void CopyBaseData(RepositoryItem repositoryItem)
		{
			repositoryItem.Id = Id;
			repositoryItem.Name = Name;
			repositoryItem.DateAdded = DateAdded;
			repositoryItem.PrimitiveDataPath = PrimitiveDataPath;
		}

		public abstract RepositoryItem Clone();
	}
}
