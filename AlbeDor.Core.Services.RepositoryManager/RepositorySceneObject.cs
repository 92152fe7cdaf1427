/*
 * Represents a scene object that adds a category to the base fields. FromXml accepts the category
 * either as a numeric CategoryId or as a Category name, ToXml writes only the name form, and Clone
 * copies the category along with the base fields.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using System;
using System.Xml.Linq;

namespace AlbeDor.Core.Services.RepositoryManager
{
	/// <summary>
	/// 储存库场景物体
	/// </summary>
	public class RepositorySceneObject : RepositoryItem,ISaveLoadXml
	{
		public SceneEntityCategories Category { get; set; }

		public void FromXml(XElement xElement)
		{
			var paramNodes = xElement.Elements("param");
			foreach (var paramNode in paramNodes)
			{
				var paramName = XmlHelper.GetName(paramNode);
				if (!SetBaseDataFromXml(paramNode, paramName))
				{
					// Both param names are compared ignoring case under the current culture,
					// unlike the base names, which must match exactly.
					if (paramName.Equals("CategoryId", StringComparison.CurrentCultureIgnoreCase))
					{
						int.TryParse(XmlHelper.GetValue(paramNode), out var iCategory);
						// Non-integer text gives 0. The byte cast keeps the low 8 bits in an
						// unchecked context, so 257 becomes 1.
						Category = (SceneEntityCategories)(byte)iCategory;
					}
					else if (paramName.Equals("Category", StringComparison.CurrentCultureIgnoreCase))
					{
						var strCategory = XmlHelper.GetValue(paramNode);
						// TryParse ignores case, accepts digit strings as raw values, and on a
						// failed match sets the enum value 0 instead of throwing.
						Enum.TryParse(strCategory, true, out SceneEntityCategories enumCategory);
						Category = enumCategory;
					}
				}
			}
		}

		public XElement ToXml()
		{
			var element = new XElement("RepositorySceneObject");
			element.Add(AddBaseDataToXml());
			element.Add(XmlHelper.GetParamXElement("Category", Category.ToString()));
			return element;
		}

		public override RepositoryItem Clone()
		{
			RepositorySceneObject repositorySceneObject = new RepositorySceneObject();
			CopyBaseData(repositorySceneObject);
			repositorySceneObject.Category = Category;
			return repositorySceneObject;
		}
	}
}
