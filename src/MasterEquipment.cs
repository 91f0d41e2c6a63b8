/*
 * Edits master equipment records and keeps their attribute values in step with their equipment
 * type before sending them to the server. setEquipmentTypeUsingExtRef fetches a type with its
 * attribute list, sets the type id, and reconciles attributeValues against that list;
 * setAttributeUsingExtRef then fills in values by attribute reference. Save runs Validate, posts
 * asJSON to a collection or item path chosen by id, and takes a new id from a Success reply.
 * Delete sends a delete to the item path and reports the outcome as a bool.
 */
namespace MiroVio
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class CalneVik
    {
        public partial class MasterEquipment
        {
            /// <summary>
            /// Looks up the first value whose equipment_attribute_extref matches, case-sensitively.
            /// An unknown reference changes nothing and returns false; it does not add an entry.
            /// </summary>
            public bool setAttributeUsingExtRef(string ext_ref, string value)
            {
                // Returns true if there was a change made
                MasterEquipmentAttributeValue theAttributeValue = attributeValues.Find(x => x.equipment_attribute_extref == ext_ref);
                if (theAttributeValue != null)
                {
                    // A null current value always counts as a change. With the value "A", setting
                    // "A" gives false and setting "B" gives true, while a null value set to null
                    // still returns true.
                    if (theAttributeValue.value == null || theAttributeValue.value.Equals(value) == false)
                    {
                        theAttributeValue.value = value;
                        return true;
                    }
                }
                return false;
            }

            public bool setEquipmentTypeUsingExtRef(string ext_ref)
            {
                List<EquipmentAttribute> attributesForEquipmentType = new List<EquipmentAttribute>();
                // A null reply leaves the attribute list empty, so the clearing loop below removes
                // every existing value and the type id stays as it was; the method still returns
                // true.
                string cachedEquipmentTypeData = getEquipmentTypeAndAttributeList(ext_ref);
                if (cachedEquipmentTypeData != null)
                {
                    JObject cachedEquipmentTypeJSON = JObject.Parse(cachedEquipmentTypeData);
                    // Sets the field behind equipment_type_id, which Validate and asJSON read,
                    // without the property's setter and its second fetch of the attribute list.
                    equipment_type_ID = getJSONObjectInt(cachedEquipmentTypeJSON, "EquipmentType", "id");
                    // Attributes are flat objects in an EquipmentAttribute array beside the
                    // EquipmentType object, so the reads below pass an empty section key.
                    JArray attributesArray = (JArray)(cachedEquipmentTypeJSON["EquipmentAttribute"]);
                    int numAttributes = attributesArray.Count;
                    for (int equipmentAttributeIndex = 0; equipmentAttributeIndex < numAttributes; equipmentAttributeIndex++)
                    {
                        JObject equipmentAttributeJSON = (JObject)attributesArray[equipmentAttributeIndex];
                        EquipmentAttribute equipmentAttribute = new EquipmentAttribute();
                        equipmentAttribute.id = getJSONObjectInt(equipmentAttributeJSON, "", "id");
                        equipmentAttribute.external_ref = getJSONObjectString(equipmentAttributeJSON, "", "external_ref");
                        equipmentAttribute.field_name = getJSONObjectString(equipmentAttributeJSON, "", "field_name");
                        equipmentAttribute.field_type = getJSONObjectString(equipmentAttributeJSON, "", "field_type");
                        equipmentAttribute.cake_params = getJSONObjectString(equipmentAttributeJSON, "", "cake_params");
                        equipmentAttribute.created = getJSONObjectDateTime(equipmentAttributeJSON, "", "created");
                        equipmentAttribute.modified = getJSONObjectDateTime(equipmentAttributeJSON, "", "modified");
                        attributesForEquipmentType.Add(equipmentAttribute);
                    }
                }

                // First clear out the old attributes
                for (int equipmentAttributeValueIndex = attributeValues.Count-1; equipmentAttributeValueIndex > -1; equipmentAttributeValueIndex--)
                {
                    // The loop runs from the end so that RemoveAt does not shift entries not yet
                    // visited. Values whose attribute still belongs to the type keep their stored
                    // value: with existing values for 3 and 5 and new attributes 5 and 7, 3 is
                    // removed, 5 is kept, and 7 is added below with no value.
                    MasterEquipmentAttributeValue existingValue = attributeValues[equipmentAttributeValueIndex];
                    if (attributesForEquipmentType.Exists(x => x.id == existingValue.equipment_attribute_id) == false)
                    {
                        attributeValues.RemoveAt(equipmentAttributeValueIndex);
                    }
                }

                // Now add the new ones
                foreach (EquipmentAttribute theAttribute in attributesForEquipmentType)
                {
                    // Skips attributes that already have a value, so an attribute kept above is
                    // not added again.
                    if (attributeValues.Exists(x => x.equipment_attribute_id == theAttribute.id) == false)
                    {
                        MasterEquipmentAttributeValue attributeValue = new MasterEquipmentAttributeValue();
                        attributeValue.master_equipment_id = this.id;
                        attributeValue.equipment_attribute_id = theAttribute.id;
                        // Both reference fields take the attribute's external_ref, which is what
                        // setAttributeUsingExtRef matches on.
                        attributeValue.external_ref = theAttribute.external_ref;
                        attributeValue.equipment_attribute_extref = theAttribute.external_ref;
                        attributeValues.Add(attributeValue);
                    }
                }

                return true;
            }

            /// <summary>
            /// Checks only that an equipment type is set. The error text is JSON-shaped,
            /// {"equipment_type_id": ["MasterEquipment Type ID must be set"]}, and the comma prefix
            /// lets further checks join it.
            /// </summary>
            public bool Validate()
            {
                string errorsJSON = "";
                if (equipment_type_id <= 0)
                    errorsJSON += (errorsJSON.Length > 0 ? ", " : "") + @"""equipment_type_id"": [" + "\r\n    \"MasterEquipment Type ID must be set\"\r\n  ]";

                if (errorsJSON != "")
                    throw new CalneVik.ValidationFailureException("{\r\n" + errorsJSON + "\r\n}");

                return true;
            }

            // Saves the equipment type.  If it is a new type (no id) then one will be created
            // and assigned to this object, otherwise the equipment type will be updated on
            // the server.
            // Returns the id of the equipment type that was saved.
            // If there are any errors then a ValidationFailureException is thrown.
            public int Save()
            {
                // Runs first, so a record without a type throws before any request is sent.
                Validate();
                // id 0 posts to /masterequipments to create, and id 12 posts to
                // /masterequipment/12 to update.
                string url = getAPIPath() + (id == 0 ? "/masterequipments" : "/masterequipment/" + id);
                string result = PostRequest(url, this.asJSON());
                try
                {
                    JObject json = JObject.Parse(result);
                    if (json["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((string)json["id"]);
                    }

                    if (json["Error"] != null)
                    {
                        throw new CalneVik.ValidationFailureException(validationMessage(json));
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                return id;
            }

            /// <summary>
            /// Any response that isn't parseable JSON returns false, and so does one that carries
            /// an Error. Other parseable JSON returns true.
            /// </summary>
            public bool Delete()
            {
                string url = getAPIPath() + "/masterequipment/" + id;
                // DeleteRequest runs outside the try, so its own exceptions reach the caller
                // instead of becoming false.
                string result = DeleteRequest(url, "");
                try
                {
                    JObject json = JObject.Parse(result);
                    if (json["Error"] != null) return false;
                    if (json["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((string)json["id"]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }

            public string asJSON()
            {
                // Each value object always carries external_ref ("0" when null),
                // equipment_attribute_id and value ("" when null). master_equipment_id and the
                // value's own id are added only when nonzero, so the values of a new record carry
                // neither.
                JArray theAttributeValues = new JArray();
                foreach (MasterEquipmentAttributeValue attributeValue in attributeValues)
                {
                    JObject jsonObject = new JObject(
                        new JProperty("external_ref", attributeValue.external_ref == null ? "0" : attributeValue.external_ref),
                        new JProperty("equipment_attribute_id", attributeValue.equipment_attribute_id),
                        new JProperty("value", attributeValue.value == null ? "" : attributeValue.value)
                        );
                    if (id != 0)
                    {
                        jsonObject.Add(new JProperty("master_equipment_id", id));
                    }
                    if (attributeValue.id != 0)
                    {
                        jsonObject.Add(new JProperty("id", attributeValue.id));
                    }
                    theAttributeValues.Add(jsonObject);
                }

                JObject contentJSON = new JObject(
                    new JProperty("equipment_type_id", equipment_type_id),
                    new JProperty("external_ref", external_ref),
                    new JProperty("title", title),
                    new JProperty("description", description),
                    new JProperty("serial_no", serial_no),
                    new JProperty("status", status),
                    new JProperty("created", created),
                    new JProperty("MasterEquipmentAttributeValue", theAttributeValues)
                );
                // For a new record (id 0) the MasterEquipment object has no id key, which fits
                // Save posting it to the collection path.
                if (id != 0)
                {
                    contentJSON.Add(new JProperty("id", id));
                }
                JObject jsonObj = new JObject(new JProperty("MasterEquipment", contentJSON));
                return jsonObj.ToString();
            }
        }
    }
}
