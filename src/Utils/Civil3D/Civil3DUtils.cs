/*
 * Gathers property names from drawing objects as CADParameterProperty items. GetObjectProperties
 * reads public .NET properties through reflection on each object's runtime type, and
 * GetObjectAutomaticProperties asks the property data services for automatic source names by RX
 * class. Both open objects read-only inside one locked, never-committed transaction. Both
 * deduplicate by name, so the first object that offers a name decides the type stored with it.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Pelvodor.UI.WPF.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace Pelvodor.Utils.Civil3D
{
    public class Civil3DUtils
    {
        /// <summary>
        /// Every id must refer to an Entity, because the cast sits outside the try and a failed
        /// cast stops the whole call.
        /// </summary>
        public static List<CADParameterProperty> GetObjectProperties (IEnumerable<ObjectId> objectIds)
        {
            var properties = new List<CADParameterProperty>();
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in objectIds)
                    {
                        var obj = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        var type = obj.GetType();
                        var props = type.GetProperties();
                        // Iterate through each matching property
                        foreach (var propInfo in props)
                        {
                            try
                            {
                                if (!propInfo.CanRead) continue;
                                // x is null for a name not seen yet; the list never holds null, so
                                // Contains(null) is false and the name is added. Example: a Line
                                // then a Circle, both exposing Layer, give one Layer entry
                                // carrying the Line type.
                                CADParameterProperty x = properties.FirstOrDefault(p => p.Name == propInfo.Name);
                                if (properties.Contains(x) == false)
                                {
                                    properties.Add(new CADParameterProperty(propInfo.Name, type));
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            return properties;
        }

        /// <summary>
        /// Each distinct runtime type is queried once, so fifty lines cost one
        /// FindAutomaticSourceNames call; names are also deduplicated across types.
        /// </summary>
        public static List<CADParameterProperty> GetObjectAutomaticProperties(IEnumerable<ObjectId> objectIds)
        {
            var automaticProperties = new List<CADParameterProperty>();

            var types = new List<Type>();
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in objectIds)
                    {
                        var obj = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        var type = obj.GetType();
                        if (types.Contains(type) == false)
                        {
                            types.Add(type);

                            // AUTOMATIC PROPERTIES
                            var automaticPropertyNames =  Autodesk.Aec.PropertyData.DatabaseServices.PropertyDataServices.FindAutomaticSourceNames(obj.GetRXClass().Name, db);
                            foreach (string automaticPropName in automaticPropertyNames)
                            {
                                var uniqueCADParameterProp = automaticProperties.FirstOrDefault(p => p.Name == automaticPropName);
                                if (uniqueCADParameterProp == null) // THE PROPERTY IS UNIQUE
                                {
                                    var automaticPropInfo = new CADParameterProperty(automaticPropName, type);
                                    // DisplayName is simply the source name itself; no friendlier
                                    // label is derived.
                                    automaticPropInfo.DisplayName = automaticPropName;
                                    automaticProperties.Add(automaticPropInfo);
                                }                   
                            }
                        }
                    }
                }
            }
            return automaticProperties;
        }       
    }
}
