/*
 * Holds one equipment record, loads it from JSON, by id or by external reference, keeps its
 * attribute values in step with its equipment type, and writes it back as JSON. Loading goes
 * through assignJSON, which fills the scalar fields and, unless told not to, fetches the attribute
 * values by id. Changing the type through the equipment_type_id setter or
 * setEquipmentTypeUsingExtRef fetches that type's attributes and reconciles attributeValues
 * against them, so attributeValues must already hold a list. Save and SaveNoAttributes validate
 * first, post to a create or an update URL depending on whether id is 0, and take a new id from
 * the response.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

namespace MiroVio
{
    public partial class CalneVik
    {

        public partial class Equipment
        {
            public int id { get; set; }

            /// <summary>
            /// Backing field for equipment_type_id. assignJSON and setEquipmentTypeUsingExtRef
            /// write it directly, which skips the setter's attribute fetch and reconciliation.
            /// </summary>
            private int equipment_type_ID;


            public int site_id { get; set; }
            public string external_ref { get; set; }
            /// <summary>
            /// Setting this property fetches the attribute list for the new type and reconciles
            /// attributeValues with it. Values whose attribute the new type lacks are dropped, and
            /// an empty value is added for each attribute it has that is not yet present. Values
            /// for attributes in both types keep their value. Example: values exist for attributes
            /// 3 and 5 and the new type has 5 and 7, so 3 is removed, 5 is kept unchanged and 7 is
            /// added with a null value.
            /// </summary>
            public int equipment_type_id
            {
                get { return equipment_type_ID; }
                set { 
                    equipment_type_ID = value;
                    List<EquipmentAttribute> attributesFromNewType = new List<EquipmentAttribute>();
                    // A null response leaves attributesFromNewType empty, so the loop below
                    // removes every existing value.
                    string responseNew = getEquipmentTypeAttributeList(value);
                    if (responseNew != null)
                    {

                        JArray EQAttributesJSONNew = JArray.Parse(responseNew);
                        for (int i = 0, l = EQAttributesJSONNew.Count; i < l; i++)
                        {
                            JObject arrayRow = (JObject)EQAttributesJSONNew[i];
                            EquipmentAttribute anEQAttribute = new EquipmentAttribute();
                            anEQAttribute.id = getJSONObjectInt(arrayRow, "", "id");
                            anEQAttribute.external_ref = getJSONObjectString(arrayRow, "", "external_ref");
                            anEQAttribute.field_name = getJSONObjectString(arrayRow, "", "field_name");
                            anEQAttribute.field_type = getJSONObjectString(arrayRow, "", "field_type");
                            anEQAttribute.cake_params = getJSONObjectString(arrayRow, "", "cake_params");
                            anEQAttribute.created = getJSONObjectDateTime(arrayRow, "", "created");
                            anEQAttribute.modified = getJSONObjectDateTime(arrayRow, "", "modified");
                            attributesFromNewType.Add(anEQAttribute);
                        }
                    }

                    //  Delete any current attributes not in the new equipment type
                    for (int i = attributeValues.Count - 1; i > -1; i--)
                    {
                        // The loop runs from the end so that RemoveAt(i) never shifts an entry
                        // that has not been checked yet.
                        EquipmentAttributeValue existingValue = attributeValues[i];
                        if (!attributesFromNewType.Exists(x => x.id == existingValue.equipment_attribute_id))
                        {
                            // No longer used attribute
                            attributeValues.RemoveAt(i);
                        }
                    }

                    //  For any new attributes, add them to the list
                    foreach (EquipmentAttribute theAttribute in attributesFromNewType)
                    {
                        // Matching is by attribute id only, so an attribute that already has a
                        // value is not added twice and keeps its value.
                        if (!attributeValues.Exists(x => x.equipment_attribute_id == theAttribute.id))
                        {
                            EquipmentAttributeValue newAttributeValue = new EquipmentAttributeValue();
                            // asJSON writes equipment_id from the equipment's own id, not from
                            // this field, so a 0 here for an unsaved equipment is not what gets
                            // sent.
                            newAttributeValue.equipment_id = id;
                            newAttributeValue.equipment_attribute_id = theAttribute.id;
                            // New values take the attribute's external_ref as their own
                            // external_ref, whereas setAttributeUsingExtRef uses "0". The value
                            // stays null, which asJSON sends as "".
                            newAttributeValue.external_ref = theAttribute.external_ref;
                            newAttributeValue.equipment_attribute_extref = theAttribute.external_ref;
                            attributeValues.Add(newAttributeValue);
                        }
                    }
                }
            }
            public string title { get; set;  }
            public string description { get; set; }
            public string serial_no { get; set;  }
            /// <summary>
            /// This is private, so callers cannot set it. It is 0 when the lookup throws
            /// RallatiaObjectNotFoundException.
            /// </summary>
            private int status { get; set;  }
            public DateTime created { get; set; }

            public DateTime warranty_expiry { get; set; }
            public DateTime next_service_due { get; set; }

            public string owner_type { get; set; }

            /// <summary>
            /// assignJSON fills both locationAtSite and location_at_site from the same
            /// location_at_site key. asJSON sends only locationAtSite.
            /// </summary>
            public string locationAtSite { get; set; }

            public int owner_id { get; set; }
            public int merged_into_id { get; set; }
            public int route_id { get; set; }
            public bool hidden { get; set; }
            public bool working_status { get; set; }

            public string location_at_site { get; set; }


            /// <summary>
            /// One value per attribute of the current type. Lookups run over it by attribute
            /// external reference and by attribute id, and the type setters expect it to be
            /// non-null.
            /// </summary>
            public List<EquipmentAttributeValue> attributeValues { get; set; }


            /// <summary>
            /// Leaves id at 0, so the first Save posts to the create URL.
            /// </summary>
            public Equipment()
            {
                serial_no = string.Empty;
                attributeValues = new List<EquipmentAttributeValue>();
            }

            /// <summary>
            /// Expects the fields wrapped under an "Equipment" key, because assignJSON reads every
            /// field from that container. Through the one-argument assignJSON, it also fetches the
            /// attribute values by id.
            /// </summary>
            public Equipment(JObject values)
            {
                try
                {
                    assignJSON(values);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    this.status = 0;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// With includeAttributes false, attributeValues becomes an empty list and no attribute
            /// request is made.
            /// </summary>
            public Equipment(JObject values, bool includeAttributes)
            {
                try
                {
                    assignJSON(values, includeAttributes);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    this.status = 0;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Fetches by external reference. If the lookup throws RallatiaObjectNotFoundException,
            /// id stays 0, status is 0 and attributeValues is an empty list.
            /// </summary>
            public Equipment(string extref)
            {
                try
                {
                    string responseBody = getEquipment(extref);
                    JObject responseJSON = JObject.Parse(responseBody);
                    assignJSON(responseJSON);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    this.status = 0;
                    attributeValues = new List<EquipmentAttributeValue>();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// The fetch runs outside the try, and no exception is caught specially here, so a
            /// not-found lookup reaches the caller.
            /// </summary>
            public Equipment(int equipmentID)
            {
                string responseBody = getEquipment(equipmentID);
                try
                {
                    JObject responseJSON = JObject.Parse(responseBody);
                    assignJSON(responseJSON);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }


            private void assignJSON(JObject values)
            {
                // The default load includes attribute values, which costs one more request per
                // equipment.
                assignJSON(values, true);
            }

            private void assignJSON(JObject values, bool includeAttributes)
            {
                // Every read passes "Equipment" as the container, so the values must carry that
                // wrapper.
                this.id = getJSONObjectInt(values, "Equipment", "id");
                this.equipment_type_ID = getJSONObjectInt(values, "Equipment", "equipment_type_id");
                this.site_id = getJSONObjectInt(values, "Equipment", "site_id");
                this.external_ref = getJSONObjectString(values, "Equipment", "external_ref");
                this.title = getJSONObjectString(values, "Equipment", "title");
                this.description = getJSONObjectString(values, "Equipment", "description");
                this.serial_no = getJSONObjectString(values, "Equipment", "serial_no");
                this.status = getJSONObjectInt(values, "Equipment", "status");
                this.created = getJSONObjectDateTime(values, "Equipment", "created");

                
                
                // The two dates are read with getJSONObjectDate rather than getJSONObjectDateTime.
                // asJSON treats DateTime.MinValue as no date and sends null.
                this.warranty_expiry = getJSONObjectDate(values, "Equipment", "warranty_expiry");
                this.next_service_due = getJSONObjectDate(values, "Equipment", "next_service_due");
                
                this.owner_type = getJSONObjectString(values, "Equipment", "owner_type");
                this.owner_id = getJSONObjectInt(values, "Equipment", "owner_id");
                this.merged_into_id = getJSONObjectInt(values, "Equipment", "merged_into_id");
                this.route_id = getJSONObjectInt(values, "Equipment", "route_id");
                this.working_status = getJSONObjectBool(values, "Equipment", "working_status");
                this.locationAtSite = getJSONObjectString(values, "Equipment", "location_at_site");
                this.hidden = getJSONObjectBool(values, "Equipment", "hidden");
                this.location_at_site = getJSONObjectString(values, "Equipment", "location_at_site");
                // Must run after id is assigned, because getAttributeValues fetches by this.id.
                attributeValues = includeAttributes ? this.getAttributeValues() : new List<EquipmentAttributeValue>();
            }

            /// <summary>
            /// Fetches this equipment's values by id and maps each row to a new object. It returns
            /// an empty list when the response is null and does not change attributeValues itself.
            /// </summary>
            public List<EquipmentAttributeValue> getAttributeValues()
            {
                List<EquipmentAttributeValue> listValues = new List<EquipmentAttributeValue>();
                string responseBody = getEquipmentAttributeValues(this.id);
                if (responseBody != null)
                {
                    JArray responseJSON = JArray.Parse(responseBody);
                    for (int i = 0, l = responseJSON.Count; i < l; i++)
                    {
                        JObject arrayRow = (JObject)responseJSON[i];

                        EquipmentAttributeValue newValue = new EquipmentAttributeValue();
                        newValue.id = getJSONObjectInt(arrayRow, "", "id");
                        newValue.equipment_id = getJSONObjectInt(arrayRow, "", "equipment_id");
                        newValue.equipment_attribute_id = getJSONObjectInt(arrayRow, "", "equipment_attribute_id");
                        // The attribute's external_ref is read with "EquipmentAttribute" as the
                        // container, while the value's own external_ref below uses an empty
                        // container. getAttributeUsingExtRef and setAttributeUsingExtRef match on
                        // this field.
                        newValue.equipment_attribute_extref = getJSONObjectString(arrayRow, "EquipmentAttribute", "external_ref"); 

                        newValue.external_ref = getJSONObjectString(arrayRow, "", "external_ref");
                        newValue.value = getJSONObjectString(arrayRow, "", "value");
                        listValues.Add(newValue);
                    }
                }
                return listValues;
            }

            /// <summary>
            /// Returns the value of the first entry whose attribute external reference matches. It
            /// returns null both when no entry matches and when the stored value is null.
            /// </summary>
            public string getAttributeUsingExtRef(string ext_ref)
            {
                EquipmentAttributeValue value = attributeValues.Find(x => (x.equipment_attribute_extref == ext_ref));
                if (value != null)
                {
                    return value.value;
                }
                return null;
            }

            /// <summary>
            /// Returns true only when the stored value changed. If the extref is not found, it
            /// loads the current type and adds placeholder values, with external_ref "0" and value
            /// "", for any attribute still missing, then searches again. If the extref is still
            /// unknown, it returns false. Example: stored "A" and passing "A" returns false; stored
            /// "A" and passing "B" stores "B" and returns true.
            /// </summary>
            public bool setAttributeUsingExtRef(string ext_ref, string value)
            {
                EquipmentAttributeValue existingValue = attributeValues.Find(x => ( x.equipment_attribute_extref == ext_ref));
                if (existingValue == null)
                {
                    //  Extref is not set - try setting the attributes for the currently set equipment type
                    EquipmentType currentType = new EquipmentType(this.equipment_type_id);
                    foreach (EquipmentAttribute newAttribute in currentType.equipmentAttributes)
                    {
                        EquipmentAttributeValue newAttributeValue = attributeValues.Find(x => x.equipment_attribute_id == newAttribute.id);
                        if (newAttributeValue == null)
                        {
                            newAttributeValue = new EquipmentAttributeValue();
                            newAttributeValue.equipment_id = id;
                            newAttributeValue.equipment_attribute_id = newAttribute.id;
                            newAttributeValue.external_ref = "0";
                            newAttributeValue.equipment_attribute_extref = newAttribute.external_ref;
                            newAttributeValue.value = "";
                            attributeValues.Add(newAttributeValue);
                        }
                    }
                    existingValue = attributeValues.Find(x => (x.equipment_attribute_extref == ext_ref));
                }
                if (existingValue != null)
                {
                    // A null stored value counts as a change even when the new value is also null,
                    // so that case returns true.
                    if (existingValue.value == null || !existingValue.value.Equals(value))
                    {
                        existingValue.value = value;
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Looks the type up by external reference, writes its id straight into the backing
            /// field, then runs the same reconciliation as the equipment_type_id setter. It always
            /// returns true. A null response leaves the type id unchanged but still empties
            /// attributeValues.
            /// </summary>
            public bool setEquipmentTypeUsingExtRef(string ext_ref)
            {
                //  Get equipment type, pre-populate it's attributes..
                List<EquipmentAttribute> attributesFromNewType = new List<EquipmentAttribute>();

                string response = getEquipmentTypeAndAttributeList(ext_ref);
                
                if (response != null )
                {
                    JObject EQTypeAndAttributesJSON = JObject.Parse(response);
                    this.equipment_type_ID = getJSONObjectInt(EQTypeAndAttributesJSON, "EquipmentType", "id");
                    // The attribute array comes from the same response as the type id, under the
                    // EquipmentAttribute key.
                    JArray EQAttributesJSON = (JArray)EQTypeAndAttributesJSON["EquipmentAttribute"];

                    for (int i = 0, l = EQAttributesJSON.Count; i < l; i++)
                    {
                        JObject arrayRow = (JObject)EQAttributesJSON[i];
                        EquipmentAttribute anEQAttribute = new EquipmentAttribute();
                        anEQAttribute.id = getJSONObjectInt(arrayRow, "", "id");
                        anEQAttribute.external_ref = getJSONObjectString(arrayRow, "", "external_ref");
                        anEQAttribute.field_name = getJSONObjectString(arrayRow, "", "field_name");
                        anEQAttribute.field_type = getJSONObjectString(arrayRow, "", "field_type");
                        anEQAttribute.cake_params = getJSONObjectString(arrayRow, "", "cake_params");
                        anEQAttribute.created = getJSONObjectDateTime(arrayRow, "", "created");
                        anEQAttribute.modified = getJSONObjectDateTime(arrayRow, "", "modified");
                        attributesFromNewType.Add(anEQAttribute);
                    }
                }

                //  Delete any current attributes not in the new equipment type
                for (int i = attributeValues.Count - 1; i > -1; i--)
                {
                    // Same backwards walk as the setter, so that RemoveAt does not skip entries.
                    EquipmentAttributeValue existingValue = attributeValues[i];
                    if (!attributesFromNewType.Exists(x => x.id == existingValue.equipment_attribute_id))
                    {
                        // No longer used attribute
                        attributeValues.RemoveAt(i);
                    }
                }
                
                //  For any new attributes, add them to the list
                foreach (EquipmentAttribute theAttribute in attributesFromNewType)
                {
                    if (!attributeValues.Exists(x => x.equipment_attribute_id == theAttribute.id))
                    {
                        EquipmentAttributeValue newAttributeValue = new EquipmentAttributeValue();
                        newAttributeValue.equipment_id = id;
                        newAttributeValue.equipment_attribute_id = theAttribute.id;
                        newAttributeValue.external_ref = theAttribute.external_ref;
                        newAttributeValue.equipment_attribute_extref = theAttribute.external_ref;
                        attributeValues.Add(newAttributeValue);
                    }
                }


                return true;
            }

            /// <summary>
            /// The only check is that equipment_type_id is above 0. Errors are collected as
            /// JSON-like text keyed by field name and joined with ", " if there are several.
            /// Example: with equipment_type_id 0 it throws ValidationFailureException whose message
            /// is an object holding "equipment_type_id" with one message line.
            /// </summary>
            public bool Validate()
            {
                string errors = "";
                if (!(this.equipment_type_id > 0)) errors += (errors.Length > 0 ? ", " : "") + "\"equipment_type_id\": [\r\n    \"Equipment Type ID must be set\"\r\n  ]";
                if (errors != "") throw new ValidationFailureException("{\r\n" + errors + "\r\n}");
                return true;
            }

            /// <summary>
            /// Validates before posting, so no request is sent without a type. When id is 0 it
            /// posts to /equipments to create the record; otherwise, for example with id 42, it
            /// posts to /equipment/42.
            /// </summary>
            public int Save()
            {
                Validate();
                string url = getAPIPath();
                url += (this.id == 0 ? "/equipments" : ("/equipment/" + this.id));

                string responseBody = PostRequest(url, this.asJSON());
                try
                {
                    JObject responseJSON = JObject.Parse(responseBody);

                    if (responseJSON["Success"] != null)
                    {
                        // Only a record with id 0 takes the id from the response, which is read as
                        // a string and converted. An existing id is left unchanged.
                        if (id == 0) id = Convert.ToInt32((string)responseJSON["id"]);
                    }

                    // Error is checked after Success, so if a body had both, a new id would
                    // already be set before the exception.
                    if (responseJSON["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(responseJSON));
                    }

                }
                catch (Exception e) { throw e; }

                return (id);
            }

            /// <summary>
            /// Same flow as Save, except that the body comes from asJSONnoAttributes.
            /// </summary>
            public int SaveNoAttributes()
            {
                Validate();
                string url = getAPIPath();
                url += (this.id == 0 ? "/equipments" : ("/equipment/" + this.id));

                string responseBody = PostRequest(url, this.asJSONnoAttributes());
                try
                {
                    JObject responseJSON = JObject.Parse(responseBody);

                    if (responseJSON["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((string)responseJSON["id"]);
                    }

                    if (responseJSON["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(responseJSON));
                    }

                }
                catch (Exception e) { throw e; }

                return (id);
            }


            /// <summary>
            /// Any parse failure, including a null or non-JSON body, returns false, and so does an
            /// "Error" body.
            /// </summary>
            public bool Delete()
            {
                // Uses this.id as it stands, so with id 0 the URL ends in /equipment/0.
                String url = CalneVik.getAPIPath() + "/equipment/" + this.id;

                string responseBody = CalneVik.DeleteRequest(url, ""); 
                try
                {
                    JObject responseJSON = JObject.Parse(responseBody);

                    // Error is checked before Success. A body with neither key returns true.
                    if (responseJSON["Error"] != null) return false;
                    if (responseJSON["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((string)responseJSON["id"]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Builds the body that Save posts. It holds the scalar fields plus the attribute
            /// values under EquipmentAttributeValue, all inside an Equipment object.
            /// </summary>
            public string asJSON()
            {
                JArray attributes = new JArray();
                foreach (EquipmentAttributeValue theAttribute in attributeValues)
                {
                    JObject newAttributeJSON = new JObject (
                        new JProperty("external_ref", theAttribute.external_ref == null ? "0" : theAttribute.external_ref),
                        new JProperty("equipment_attribute_id", theAttribute.equipment_attribute_id ),
                        new JProperty("value", theAttribute.value == null ? "" : theAttribute.value));
                    // equipment_id and id are added only when nonzero, so a new equipment and a
                    // new value are sent without them.
                    if (id != 0)
                    {
                        newAttributeJSON.Add(new JProperty("equipment_id", id));
                    }
                    if (theAttribute.id != 0)
                    {
                        newAttributeJSON.Add(new JProperty("id", theAttribute.id));
                    }

                    attributes.Add(newAttributeJSON);
                }

                // Dates equal to DateTime.MinValue are sent as null, and other dates as
                // yyyy-MM-dd. Bools are sent as 1 or 0, and location_at_site is taken from
                // locationAtSite.
                JObject newEquipment = new JObject(new JProperty("Equipment",
                     new JObject(
                          new JProperty("site_id", this.site_id),
                          new JProperty("equipment_type_id", this.equipment_type_id),
                          new JProperty("external_ref", this.external_ref),
                          new JProperty("title", this.title),
                          new JProperty("description", this.description),
                          new JProperty("serial_no", this.serial_no),
                          new JProperty("location_at_site", this.locationAtSite),
                          new JProperty("status", this.status),
                          new JProperty("created", this.created),
                          new JProperty("warranty_expiry", (this.warranty_expiry.Equals(DateTime.MinValue)) ? null : this.warranty_expiry.ToString("yyyy-MM-dd")),
                          new JProperty("next_service_due", (this.next_service_due.Equals(DateTime.MinValue)) ? null : this.next_service_due.ToString("yyyy-MM-dd")),
                          new JProperty("owner_type", this.owner_type),
                          new JProperty("owner_id", this.owner_id),
                          new JProperty("merged_into_id", this.merged_into_id),
                          new JProperty("route_id", this.route_id),
                          new JProperty("working_status", this.working_status ? 1 : 0),
                          new JProperty("hidden", this.hidden ? 1 : 0),
                          new JProperty("EquipmentAttributeValue", attributes)
                          )));
                if (id != 0)
                {
                    // Last is the EquipmentAttributeValue property, so id is appended after it as
                    // the final field.
                    newEquipment["Equipment"].Last.AddAfterSelf(new JProperty("id", id));
                }
                // Re-wraps the inner object in a fresh Equipment object. ToString produces
                // indented JSON text.
                JObject newEquipmentOut = new JObject(new JProperty("Equipment",
                     newEquipment["Equipment"] ));
                return newEquipmentOut.ToString();
            }
        }
    }
}
