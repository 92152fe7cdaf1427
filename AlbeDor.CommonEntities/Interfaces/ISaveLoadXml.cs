/*
 * Round-trips an object through an XElement: FromXml reads it and ToXml writes it.
 */
using System.Xml.Linq;

namespace AlbeDor.CommonEntities.Interfaces;

public interface ISaveLoadXml
{
	void FromXml(XElement xElement);

	XElement ToXml();
}
