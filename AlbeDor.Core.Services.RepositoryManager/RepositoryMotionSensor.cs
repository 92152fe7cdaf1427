/*
 * Represents a motion sensor with a detection zone described by two free-text strings and three
 * angles, and moves it to and from XML and copies it. FromXml lets the base class take the shared
 * params first and then matches the five sensor names exactly and case-sensitively. ToXml writes
 * those same five names, with the angles through FloatToString, so its output can be read back
 * through FromXml. Clone copies the five sensor fields along with the base ones.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using System;
using System.Xml.Linq;

namespace AlbeDor.Core.Services.RepositoryManager
{
	/// <summary>
	/// 储存库人体传感器
	/// </summary>
    public class RepositoryMotionSensor : RepositoryItem,ISaveLoadXml
    {
		/// <summary>
		/// 探测区域大小
		/// </summary>
		public string ZoneSize { get; set; }
		/// <summary>
		/// 探测区域方向
		/// </summary>
		public string ZoneOrientation { get; set; }
		/// <summary>
		/// 方位角
		/// </summary>
		public float AzimuthAngle { get; set; }
		/// <summary>
		/// 极角1
		/// </summary>
		public float PolarAngle1 { get; set; }
		/// <summary>
		/// 极角2
		/// </summary>
		public float PolarAngle2 { get; set; }

		/// <summary>
		/// Params that are absent leave their properties unchanged, unknown names are skipped, and
		/// a repeated name ends with its last value.
		/// </summary>
		public void FromXml(XElement xElement)
		{
			var paramNodes = xElement.Elements("param");
			foreach (var paramNode in paramNodes)
			{
				var paramName =XmlHelper.GetName(paramNode);
				if(!SetBaseDataFromXml(paramNode, paramName))
				{
					// ZoneSize and ZoneOrientation are stored as raw text with no parsing or
					// validation.
					if (paramName.Equals("ZoneSize"))
					{
						ZoneSize = XmlHelper.GetValue(paramNode);
					}
					else if (paramName.Equals("ZoneOrientation"))
					{
						ZoneOrientation = XmlHelper.GetValue(paramNode);
					}
					else if (paramName.Equals("AzimuthAngle"))
					{
						AzimuthAngle = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("PolarAngle1"))
					{
						PolarAngle1 = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("PolarAngle2"))
					{
						PolarAngle2 = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
				}
			}
		}

		/// <summary>
		/// The base params come first, followed by the five sensor params in a fixed order.
		/// </summary>
		public XElement ToXml()
		{
			var element = new XElement("RepositoryMotionSensor");
			element.Add(AddBaseDataToXml());
			element.Add(XmlHelper.GetParamXElement("ZoneSize", ZoneSize));
			element.Add(XmlHelper.GetParamXElement("ZoneOrientation", ZoneOrientation));
			element.Add(XmlHelper.GetParamXElement("AzimuthAngle", AzimuthAngle.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("PolarAngle1", PolarAngle1.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("PolarAngle2", PolarAngle2.FloatToString()));
			return element;
		}

		/// <summary>
		/// Strings and floats are copied by value assignment; the new instance shares no mutable
		/// state with this one.
		/// </summary>
		public override RepositoryItem Clone()
		{
			RepositoryMotionSensor repositoryMotionSensor = new RepositoryMotionSensor();
			CopyBaseData(repositoryMotionSensor);
			repositoryMotionSensor.ZoneSize = ZoneSize;
			repositoryMotionSensor.ZoneOrientation = ZoneOrientation;
			repositoryMotionSensor.AzimuthAngle = AzimuthAngle;
			repositoryMotionSensor.PolarAngle1 = PolarAngle1;
			repositoryMotionSensor.PolarAngle2 = PolarAngle2;
			return repositoryMotionSensor;
		}
	}
}
