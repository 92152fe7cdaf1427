/*
 * Describes one lamp in the repository with catalogue, electrical and physical properties, and
 * converts it to and from XML and copies it. FromXml walks each param child, lets the base class
 * take the shared fields, then matches the remaining lamp names. For shape, glass, light surface
 * and emission type it accepts both a numeric form (names ending in Id, compared ignoring case)
 * and the member-name form that ToXml writes. ToXml writes the base params and then every lamp
 * property as a named param in the form FromXml reads. Clone copies every lamp field, giving the
 * copy its own Images list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AlbeDor.Mathematics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;

namespace AlbeDor.Core.Services.RepositoryManager
{
	/// <summary>
	/// 储存库灯具
	/// </summary>
	public class RepositoryLamp:RepositoryItem,ISaveLoadXml
	{
		/// <summary>
		/// 制造厂家名称
		/// </summary>
		public string ManufactureName { get; set; }
		/// <summary>
		/// 灯具系列
		/// </summary>
		public string Series { get; set; }
		/// <summary>
		/// 用途
		/// </summary>
		public LampApplicationTypes ApplicationType { get; set; }
		/// <summary>
		/// 安装方式
		/// </summary>
		public MountingTypes MountingType { get; set; }
		/// <summary>
		/// 灯具类型
		/// </summary>
		public LampKinds LampKind { get; set; }
		/// <summary>
		/// 光源类型
		/// </summary>
		public EmissionTypes EmissionType { get; set; }
		/// <summary>
		/// 光面形式
		/// </summary>
		public LightSurfaces LightSurface { get; set; }

		/// <summary>
		/// GlassType has a numeric reader (GlassTypeId) and a name reader in FromXml, but ToXml
		/// writes only the name form.
		/// </summary>
		public GlassTypes GlassType { get; set; }
		public float IesOrientation { get; set; }
		public float LightFlux { get; set; }
		public float Angle1 { get; set; }
		public float Angle2 { get; set; }
		public VoltageType VoltageType { get; set; }
		public float Vmin { get; set; }
		public float Vmax { get; set; }
		public float Power { get; set; }
		public ControlTypes ControlType { get; set; }
		public IngressProtections IPType { get; set; }
		public int PixelCount { get; set; }
		public string Colors { get; set; }
		public LampShape Shape { get; set; }
		public float Length { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }
		public float Weight { get; set; }
		/// <summary>
		/// Stored in XML as a single semicolon-joined string, so an entry that itself contains ';'
		/// comes back as two entries after a save and reload.
		/// </summary>
		public List<string> Images { get; set; }
		/// <summary>
		/// Starts with an empty Images list so that ToXml can join it and Clone can copy it on a
		/// freshly constructed lamp.
		/// </summary>
		public RepositoryLamp()
		{
			Images = new List<string>();
		}
		
		/// <summary>
		/// Builds a lamp with a new Guid and DateAdded set to the current local time. The fixed
		/// defaults are power 10, 220 for both Vmin and Vmax, 0.1 for each dimension, weight 1, one
		/// pixel and Colors "R G B". Properties not set here keep their type defaults: null
		/// strings, 0 floats and enum value 0.
		/// </summary>
		public static RepositoryLamp CreateDefaultRepositoryLamp()
		{
			return new RepositoryLamp()
			{
				Id=Guid.NewGuid(),
				ApplicationType = LampApplicationTypes.Outdoor,
				Colors = "R G B",
				ControlType = ControlTypes.Analog1_10v,
				MountingType = MountingTypes.Recessed,
				LampKind = LampKinds.Luminescent,
				LightSurface = LightSurfaces.Tube,
				PixelCount = 1,
				Power = 10,
				Shape = LampShape.Round,
				Vmin = 220,Vmax= 220,
				Length=0.1f,Width=0.1f,Height=0.1f,Weight=1f,
				DateAdded=DateTime.Now
			};
		}
		/// <summary>
		/// Reads only direct children named "param". Properties with no matching param keep their
		/// current values, so running this on a default lamp overlays the file's values onto it. A
		/// repeated name ends with its last value, and unknown names are ignored.
		/// </summary>
		public void FromXml(XElement xElement)
		{
			var paramNodes = xElement.Elements("param");
			foreach (var paramNode in paramNodes)
			{
				var paramName = XmlHelper.GetName(paramNode);
				// Lamp-specific names are tried only when the base class did not recognise the
				// param.
				if(!SetBaseDataFromXml(paramNode,paramName))
				{
					if (paramName.Equals("Colors"))
					{
						Colors = XmlHelper.GetValue(paramNode);
					}
					else if (paramName.Equals("FormFactorId", StringComparison.CurrentCultureIgnoreCase))
					{
						// Text that is not an integer leaves iShape at 0. For example, "2" gives
						// (LampShape)2 whether or not 2 is a named member.
						int.TryParse(XmlHelper.GetValue(paramNode), out var iShape);
						Shape = (LampShape)iShape;
					}
					else if (paramName.Equals("ApplicationType"))
					{
						var strValue = XmlHelper.GetValue(paramNode);
						// Enum.Parse ignores case here, accepts digit strings such as "3" as raw
						// values, and throws for text that matches no member name.
						ApplicationType = (LampApplicationTypes)Enum.Parse(typeof(LampApplicationTypes), strValue,true);
					}
					else if (paramName.Equals("Shape"))
					{
						var strValue = XmlHelper.GetValue(paramNode);
						// Enum.IsDefined with a string is case-sensitive and checks names only. So
						// "round", and any digit string, fail the check and become Square, even
						// though the ignore-case Parse would accept them.
						Shape = Enum.IsDefined(typeof(LampShape),strValue)
							? (LampShape)Enum.Parse(typeof(LampShape), strValue, true)
							:LampShape.Square;
					}
					else if (paramName.Equals("GlassTypeId", StringComparison.CurrentCultureIgnoreCase))
					{
						int.TryParse(XmlHelper.GetValue(paramNode), out var iGlassType);
						// The byte cast keeps only the low 8 bits in an unchecked context, so 300
						// becomes 44 before the enum cast; non-integer text gives 0.
						GlassType = (GlassTypes)(byte)iGlassType;
					}
					else if (paramName.Equals("GlassType"))
					{
						var strValue = XmlHelper.GetValue(paramNode);
						// Unlike the numeric GlassTypeId branch, an unknown name here throws
						// instead of falling back.
						GlassType = (GlassTypes)Enum.Parse(typeof(GlassTypes), strValue,true);
					}
					else if (paramName.Equals("MountingType"))
					{
						var strValue = XmlHelper.GetValue(paramNode);
						MountingType = (MountingTypes)Enum.Parse(typeof(MountingTypes), strValue, true);
					}
					else if (paramName.Equals("Height"))
					{
						// All float fields go through LCMath.ParseFloat, which ToXml pairs with
						// FloatToString on the way out.
						Height = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("Length"))
					{
						Length = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("LightFlux"))
					{
						LightFlux = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("LightFormId", StringComparison.CurrentCultureIgnoreCase))
					{
						int.TryParse(XmlHelper.GetValue(paramNode), out var iLightSurface);
						// Same byte truncation as GlassTypeId: 258 becomes 2.
						LightSurface = (LightSurfaces)(byte)iLightSurface;
					}
					else if (paramName.Equals("LightSurface"))
					{
						var strValue = XmlHelper.GetValue(paramNode);
						// Same check as Shape: any value that is not an exact, case-sensitive
						// member name falls back to Tube.
						LightSurface = Enum.IsDefined(typeof(LightSurfaces), strValue)
							? (LightSurfaces)Enum.Parse(typeof(LightSurfaces), strValue, true)
							: LightSurfaces.Tube;
					}
					else if (paramName.Equals("LightTypeId", StringComparison.CurrentCultureIgnoreCase))
					{
						int.TryParse(XmlHelper.GetValue(paramNode), out var iEmissionType);
						// Same byte truncation as the other Id branches; non-integer text gives 0.
						EmissionType = (EmissionTypes)(byte)iEmissionType;
					}
					else if (paramName.Equals("LightType") || paramName.Equals("EmissionType"))
					{
						var strValue = XmlHelper.GetValue(paramNode);
						// Both "LightType" and "EmissionType" set the same property. Any text that
						// is not an exact, case-sensitive member name gives value 0 instead of
						// throwing.
						EmissionType = (EmissionTypes)(Enum.IsDefined(typeof(EmissionTypes), strValue)
							? (int)(EmissionTypes)Enum.Parse(typeof(EmissionTypes), strValue, true)
							: 0);
					}
					else if (paramName.Equals("ManufactureName"))
					{
						ManufactureName = XmlHelper.GetValue(paramNode);
					}
					else if (paramName.Equals("LampKind"))
					{
						var strValue = XmlHelper.GetValue(paramNode);
						LampKind = (LampKinds)Enum.Parse(typeof(LampKinds), strValue, true);
					}
					else if (paramName.Equals("ControlType"))
					{
						var strValue = XmlHelper.GetValue(paramNode);
						ControlType = (ControlTypes)Enum.Parse(typeof(ControlTypes), strValue, true);
					}
					else if (paramName.Equals("IPType"))
					{
						var strValue = XmlHelper.GetValue(paramNode);
						IPType = (IngressProtections)Enum.Parse(typeof(IngressProtections), strValue,true);
					}
					else if (paramName.Equals("Angle1"))
					{
						// These use LCMath.ParseFloat, like the other float fields.
						Angle1 = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("Angle2"))
					{
						Angle2 = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("PixelCount"))
					{
						// Non-integer text gives 0 pixels instead of throwing.
						int.TryParse(XmlHelper.GetValue(paramNode), out var pixelCount);
						PixelCount = pixelCount;
					}
					else if (paramName.Equals("Power"))
					{
						Power = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("Series"))
					{
						Series = XmlHelper.GetValue(paramNode);
					}
					else if (paramName.Equals("Vmax"))
					{
						Vmax = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("Vmin"))
					{
						Vmin = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("VoltageType"))
					{
						// A numeric string is cast directly, so "5" gives (VoltageType)5 even if 5
						// is not a named member. Any other text goes through Enum.Parse without
						// ignoring case, which throws on a name in the wrong case or an unknown
						// name.
						var strValue = XmlHelper.GetValue(paramNode);
						var intVol = 0;
                        if(int.TryParse(XmlHelper.GetValue(paramNode),out intVol))
						{
							VoltageType = (VoltageType)intVol;
						}
						else
						{
							VoltageType = (VoltageType)Enum.Parse(typeof(VoltageType),strValue);
						}
					}
					else if (paramName.Equals("Weight"))
					{
						Weight = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("Width"))
					{
						Width = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("IesOrientation"))
					{
						IesOrientation = LCMath.ParseFloat(XmlHelper.GetValue(paramNode));
					}
					else if (paramName.Equals("Images"))
					{
						var images = XmlHelper.GetValue(paramNode);
						// A null or empty value gives an empty list. "a.png;b.png" gives two
						// entries, and "a.png;" gives two with the second empty.
						Images = string.IsNullOrEmpty(images)?
							new List<string>()
							: new List<string>(XmlHelper.GetValue(paramNode).Split(';'));
					}
				}
			}
		}

		/// <summary>
		/// Builds a RepositoryLamp element with the four base params first and then each lamp
		/// property as a param. Enums are written by member name and floats through FloatToString.
		/// EmissionType is written under that name, which FromXml accepts alongside LightType.
		/// </summary>
		public XElement ToXml()
		{
			var element = new XElement("RepositoryLamp");
			// XElement.Add receives the object array and adds each contained element as a child.
			element.Add(AddBaseDataToXml());
			element.Add(XmlHelper.GetParamXElement("ManufactureName", ManufactureName));
			element.Add(XmlHelper.GetParamXElement("Series", Series));
			element.Add(XmlHelper.GetParamXElement("ApplicationType", ApplicationType.ToString()));
			element.Add(XmlHelper.GetParamXElement("MountingType", MountingType.ToString()));
			element.Add(XmlHelper.GetParamXElement("LampKind", LampKind.ToString()));
			element.Add(XmlHelper.GetParamXElement("EmissionType", EmissionType.ToString()));
			element.Add(XmlHelper.GetParamXElement("LightSurface", LightSurface.ToString()));

			element.Add(XmlHelper.GetParamXElement("GlassType", GlassType.ToString()));
			element.Add(XmlHelper.GetParamXElement("IesOrientation", IesOrientation.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("LightFlux", LightFlux.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("Angle1", Angle1.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("Angle2", Angle2.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("Vmax", Vmax.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("Vmin", Vmin.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("VoltageType", VoltageType.ToString()));
			element.Add(XmlHelper.GetParamXElement("Power", Power.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("ControlType", ControlType.ToString()));
			element.Add(XmlHelper.GetParamXElement("IPType", IPType.ToString()));
			element.Add(XmlHelper.GetParamXElement("PixelCount", PixelCount.ToString()));
			element.Add(XmlHelper.GetParamXElement("Colors", Colors));
			element.Add(XmlHelper.GetParamXElement("Shape", Shape.ToString()));
			element.Add(XmlHelper.GetParamXElement("Length", Length.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("Width", Width.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("Height", Height.FloatToString()));
			element.Add(XmlHelper.GetParamXElement("Weight", Weight.FloatToString()));
			// Joined with ';' to match the split in FromXml.
			element.Add(XmlHelper.GetParamXElement("Images", string.Join(";",Images)));
			return element;
		}

		/// <summary>
		/// Copies the base fields through CopyBaseData and then every lamp property.
		/// ResourcesFolderPath is not among the copied fields, so it stays null on the copy.
		/// </summary>
		public override RepositoryItem Clone()
		{
			RepositoryLamp repositoryLamp = new RepositoryLamp();
			CopyBaseData(repositoryLamp);
			repositoryLamp.ManufactureName = ManufactureName;
			repositoryLamp.Series = Series;
			repositoryLamp.ApplicationType = ApplicationType;
			repositoryLamp.MountingType= MountingType;
			repositoryLamp.LampKind = LampKind;
			repositoryLamp.EmissionType = EmissionType;
			repositoryLamp.LightSurface = LightSurface;

			repositoryLamp.GlassType = GlassType;
			repositoryLamp.IesOrientation = IesOrientation;
			repositoryLamp.LightFlux = LightFlux;
			repositoryLamp.Angle1 = Angle1;
			repositoryLamp.Angle2 = Angle2;
			repositoryLamp.Vmax = Vmax;
			repositoryLamp.Vmin = Vmin;
			repositoryLamp.VoltageType = VoltageType;
			repositoryLamp.Power = Power;
			repositoryLamp.ControlType = ControlType;
			repositoryLamp.IPType = IPType;
			repositoryLamp.PixelCount = PixelCount;
			repositoryLamp.Colors = Colors;
			repositoryLamp.Shape = Shape;
			repositoryLamp.Length = Length;
			repositoryLamp.Width = Width;
			repositoryLamp.Height = Height;
			repositoryLamp.Weight = Weight;
			// The copy gets its own list, so adding to or removing from Images on the copy does not
			// change the original.
			repositoryLamp.Images = Images?.ToList();

			return repositoryLamp;
		}
	}
}
