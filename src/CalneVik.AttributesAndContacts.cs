/*
 * Moves equipment attributes, attribute values, equipment-type attribute links, form builders,
 * contacts and jobs between C# objects and the JSON used by a remote API. Constructors fetch a
 * record by id or external reference through CalneVik helpers and parse it with Newtonsoft's
 * JObject. The getJSONObject* helpers then read each field from under a wrapper key named after
 * the type. asJSON writes the fields back under that same wrapper. The Save methods post to a
 * collection path when id is 0 and to an item path otherwise, and take a new id from a Success
 * reply. Setting a job's type id also brings its answer list into line with that type's questions.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace MiroVio
{
    public partial class CalneVik
    {
        public partial class EquipmentAttribute
        {
            /// <summary>
            /// Fills every field from the object stored under the "EquipmentAttribute" key, except
            /// options, which is read from the top level of the same JSON.
            /// </summary>
            private void assignJSON(JObject values)
            {
                id = CalneVik.getJSONObjectInt(values, "EquipmentAttribute", "id");
                external_ref = CalneVik.getJSONObjectString(values, "EquipmentAttribute", "external_ref");
                field_name = CalneVik.getJSONObjectString(values, "EquipmentAttribute", "field_name");
                field_type = CalneVik.getJSONObjectString(values, "EquipmentAttribute", "field_type");
                // Flags travel as integers, and only the value 1 becomes true. Any other value,
                // such as 0 or 2, gives false. asJSON writes them back as "1" or "0".
                required = CalneVik.getJSONObjectInt(values, "EquipmentAttribute", "required") == 1;
                multiple_lines = CalneVik.getJSONObjectInt(values, "EquipmentAttribute", "multiple_lines") == 1;
                cake_params = CalneVik.getJSONObjectString(values, "EquipmentAttribute", "cake_params");
                status = CalneVik.getJSONObjectInt(values, "EquipmentAttribute", "status");
                created = CalneVik.getJSONObjectDateTime(values, "EquipmentAttribute", "created");
                modified = CalneVik.getJSONObjectDateTime(values, "EquipmentAttribute", "modified");
                read_only = CalneVik.getJSONObjectInt(values, "EquipmentAttribute", "read_only") == 1;
                show_on_checklist = CalneVik.getJSONObjectInt(values, "EquipmentAttribute", "show_on_checklist") == 1;
                // An existing list is kept, so parsed options are appended after any entries
                // already present instead of replacing them. A second call on the same object
                // would add the options again.
                if (options == null) options = new List<string>();
                // options sits beside the "EquipmentAttribute" wrapper, not inside it, which is
                // also where asJSON places it. If the key is absent, the list is left as it is.
                if (values["options"] != null)
                {
                    // The cast expects a JSON array. Any other token type here raises an
                    // InvalidCastException, which passes to the caller.
                    JArray options_json = (JArray)values["options"];
                    for (int n = 0; n < options_json.Count; n++)
                    {
                        options.Add(options_json[n].ToString());
                    }
                }
            }
            /// <summary>
            /// Fetches the record by external reference and passes the returned text to assignJSON.
            /// Failures from fetching or assigning are rethrown to the caller, so no half-built
            /// object is returned quietly.
            /// </summary>
            public EquipmentAttribute(string equipmentattributeExtRef)
            {
                string result = getEquipmentAttribute(equipmentattributeExtRef);
                try
                {
                    assignJSON(result);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            /// <summary>
            /// Creates the record when id is 0 and updates it otherwise. Returns the id after the
            /// call, or -1 when the reply cannot be handled.
            /// </summary>
            public int Save()
            {
                // For example, id 0 posts to getAPIPath() + "/equipmentattributes", and id 42
                // posts to getAPIPath() + "/equipmentattribute/42".
                string url = getAPIPath() + (id == 0 ? "/equipmentattributes" : "/equipmentattribute/" + id);
                string result = PostRequest(url, asJSON());

                try
                {
                    JObject o = JObject.Parse(result);
                    if (o["Success"] != null)
                    {
                        // The new id is only taken from the reply when this was a create. On an
                        // update the existing id is kept, even if the reply carries another one.
                        if (id == 0) id = Convert.ToInt32((string)o["id"]);

                    }
                }
                catch (Exception)
                {
                    // A response that cannot be parsed, or a Success response with a missing or
                    // non-numeric id, is reported to the caller as -1; the id stays as it was.
                    return -1;
                }
                // A parseable reply without "Success" still reaches this line, so a failed create
                // returns 0 rather than -1.
                return id;
            }
            public string asJSON()
            {
                // Mirrors assignJSON: the same wrapper key and field names, with the booleans
                // turned back into "1" or "0" strings so the int == 1 parse gives the same values
                // again.
                JObject jsonObject = new JObject(
                    new JProperty("EquipmentAttribute", new JObject(
                            new JProperty("id", id)
                            , new JProperty("external_ref", external_ref)
                            , new JProperty("field_name", field_name)
                            , new JProperty("field_type", field_type)
                            , new JProperty("required", required ? "1" : "0")
                            , new JProperty("multiple_lines", multiple_lines ? "1" : "0")
                            , new JProperty("cake_params", cake_params)
                            , new JProperty("status", status)
                            , new JProperty("created", created)
                            , new JProperty("modified", modified)
                            , new JProperty("read_only", read_only ? "1" : "0")
                            , new JProperty("show_on_checklist", show_on_checklist ? "1" : "0")
                            )
                        )
                    );

                // Added at the top level, not inside the wrapper, to match where assignJSON reads
                // it. Newtonsoft writes the list as a JSON array.
                jsonObject.Add(new JProperty("options", options));
              return jsonObject.ToString();
            }
            /// <summary>
            /// Built in field types
            /// </summary>
            public static class FieldTypes
            {
                /// <summary>
                /// Single line free text
                /// </summary>
                public static string Text = "text";
                /// <summary>
                /// Multi-line free text
                /// </summary>
                public static string TextArea = "textarea";
                /// <summary>
                /// Single line numeric value
                /// </summary>
                public static string Number = "number";
                /// <summary>
                /// Drop down list of values
                /// </summary>
                public static string Dropdown = "dropdown";
                /// <summary>
                /// Radio button
                /// </summary>
                public static string Radio = "radio";
                /// <summary>
                /// Check box
                /// </summary>
                public static string Checkbox = "checkbox";
                /// <summary>
                /// Label
                /// </summary>
                public static string Label = "label";
                /// <summary>
                /// Date
                /// </summary>
                public static string Date = "date";
                /// <summary>
                /// Date and time
                /// </summary>
                public static string DateTime = "datetime";
                /// <summary>
                /// A Gas Council Number field
                /// </summary>
                public static string GasCouncilNumber = "gascouncilnumber";
                /// <summary>
                /// Photo field
                /// </summary>
                public static string Photo = "photo";
                /// <summary>
                /// Sketch field
                /// </summary>
                public static string Sketch = "sketch";
            }
        }
        /// <summary>
        /// A single value of one equipment attribute on one piece of equipment. It can be loaded by
        /// id, or built empty and filled in, then saved through the same create-or-update pattern
        /// as EquipmentAttribute.
        /// </summary>
        public class EquipmentAttributeValue
        {
            /// <summary>
            /// Backing store for equipment_attribute_id. The property only passes values through,
            /// with no checks.
            /// </summary>
            private int equipment_attribute_ID;
            public int id { get; set; }

            public string external_ref { get; set; }
            public int equipment_id { get; set; }

            public int equipment_attribute_id
            {
                get
                {
                    return equipment_attribute_ID;
                }
                set
                {
                    equipment_attribute_ID = value;
                }
            }
            public string equipment_attribute_extref { get; set; }
            public string value { get; set; }
            public EquipmentAttributeValue()
            {
                
            }
            /// <summary>
            /// Loads the value by numeric id and reads its fields from under
            /// "EquipmentAttributeValue". A parse or read failure is rethrown to the caller.
            /// </summary>
            public EquipmentAttributeValue(int equipmentattributevalueID)
            {
                string result = getEquipmentAttributeValue(equipmentattributevalueID);
                try
                {
                    JObject values = JObject.Parse(result);

                    id = CalneVik.getJSONObjectInt(values, "EquipmentAttributeValue", "id");

                    external_ref = CalneVik.getJSONObjectString(values, "EquipmentAttributeValue", "external_ref");
                    // equipment_attribute_extref is read here, but asJSON does not send it, so it
                    // is not carried to the server by Save.
                    equipment_attribute_extref = CalneVik.getJSONObjectString(values, "EquipmentAttributeValue", "equipment_attribute_extref");
                    equipment_id = CalneVik.getJSONObjectInt(values, "EquipmentAttributeValue", "equipment_id");
                    equipment_attribute_id = CalneVik.getJSONObjectInt(values, "EquipmentAttributeValue", "equipment_attribute_id");
                    value = CalneVik.getJSONObjectString(values, "EquipmentAttributeValue", "value");
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            /// <summary>
            /// Posts to getAPIPath() + "/equipmentattributevalues" when id is 0, and to
            /// "/equipmentattributevalue/{id}" otherwise. It returns the resulting id.
            /// </summary>
            public int Save()
            {
                string url = getAPIPath() + (id == 0 ? "/equipmentattributevalues" : "/equipmentattributevalue/" + id);
                string result = PostRequest(url, asJSON());

                try
                {
                    JObject o = JObject.Parse(result);
                    if (o["Success"] != null)
                    {
                        // Only a create with a Success reply changes id. A reply without Success
                        // leaves it unchanged, so a new record would return 0.
                        if (id == 0) id = Convert.ToInt32((string)o["id"]);

                    }
                }
                catch (Exception)
                {
                    // An unparseable reply, or a Success reply whose id is missing or not numeric,
                    // comes back as -1 and leaves id unchanged.
                    return -1;
                }
                return id;
            }
            /// <summary>
            /// Writes the fields Save sends under the "EquipmentAttributeValue" wrapper: id,
            /// external reference, equipment id, attribute id and value.
            /// </summary>
            public string asJSON()
            {
                JObject jsonObject = new JObject(
                    new JProperty("EquipmentAttributeValue", new JObject(
                            new JProperty("id", id)
                            , new JProperty("external_ref", external_ref)
                            , new JProperty("equipment_id", equipment_id)
                            , new JProperty("equipment_attribute_id", equipment_attribute_id)
                            , new JProperty("value", value)

                            )
                        )
                    );

                return jsonObject.ToString();

            }
        }
        /// <summary>
        /// Links an equipment attribute to an equipment type at a given position (order). It has no
        /// Save of its own, and only produces JSON through asJSON.
        /// </summary>
        public class EquipmentTypesEquipmentAttribute
        {
            public int id { get; set; }
            public int equipment_attribute_id { get; set; }
            public int order { get; set; }
            public string external_ref { get; set; }
            public EquipmentTypesEquipmentAttribute()
            {
                id = 0;
                equipment_attribute_id = 0;
                order = 0;
                external_ref = "";
            }
            /// <summary>
            /// Builds a link that has not been saved yet. id stays 0, and the attribute id, order
            /// and external reference are taken from the caller.
            /// </summary>
            public EquipmentTypesEquipmentAttribute(int equipment_attribute_id, int order, string external_ref)
            {
                id = 0;
                this.equipment_attribute_id = equipment_attribute_id;
                this.order = order;
                this.external_ref = external_ref;
            }
            /// <summary>
            /// Fetches through getEquipmentAttributeValue with the given id, then reads four fields
            /// from under the "EquipmentTypesEquipmentAttribute" key.
            /// </summary>
            public EquipmentTypesEquipmentAttribute(int equipmentattributevalueID)
            {
                string result = getEquipmentAttributeValue(equipmentattributevalueID);
                try
                {
                    JObject values = JObject.Parse(result);

                    id = CalneVik.getJSONObjectInt(values, "EquipmentTypesEquipmentAttribute", "id");
                    equipment_attribute_id = CalneVik.getJSONObjectInt(values, "EquipmentTypesEquipmentAttribute", "equipment_attribute_id");
                    order = CalneVik.getJSONObjectInt(values, "EquipmentTypesEquipmentAttribute", "order");
                    external_ref = CalneVik.getJSONObjectString(values, "EquipmentTypesEquipmentAttribute", "external_ref");

                }
                catch (RallatiaObjectNotFoundException)
                {
                    // Resets all four fields to the same defaults the parameterless constructor
                    // sets, so the object looks unsaved, with id 0.
                    id = 0;
                    equipment_attribute_id = 0;
                    order = 0;
                    external_ref = "";
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            /// <summary>
            /// Wraps id, attribute id, order and external reference under
            /// "EquipmentTypesEquipmentAttribute", the same key the loading constructor reads.
            /// </summary>
            public string asJSON()
            {
                JObject jsonObject = new JObject(
                    new JProperty("EquipmentTypesEquipmentAttribute", new JObject(
                            new JProperty("id", id)
                            , new JProperty("equipment_attribute_id", equipment_attribute_id)
                            , new JProperty("order", order)
                            , new JProperty("external_ref", external_ref)
                            )
                        )
                    );

                return jsonObject.ToString();

            }

        }
        /// <summary>
        /// Same shape as EquipmentAttributeValue, but tied to master equipment. The master
        /// equipment id travels in JSON under the key "equipment_id".
        /// </summary>
        public class MasterEquipmentAttributeValue
        {
            private int equipment_attribute_ID;
            public int id { get; set; }

            public string external_ref { get; set; }
            public int master_equipment_id { get; set; }

            public int equipment_attribute_id
            {
                get
                {
                    return equipment_attribute_ID;
                }
                set
                {
                    equipment_attribute_ID = value;
                }
            }

            public string equipment_attribute_extref { get; set; }
            public string value { get; set; }
            public MasterEquipmentAttributeValue()
            {

            }
            public MasterEquipmentAttributeValue(int MasterEquipmentAttributeValueID)
            {
                string result = getMasterEquipmentAttributeValue(MasterEquipmentAttributeValueID);
                try
                {
                    JObject values = JObject.Parse(result);

                    id = CalneVik.getJSONObjectInt(values, "MasterEquipmentAttributeValue", "id");

                    external_ref = CalneVik.getJSONObjectString(values, "MasterEquipmentAttributeValue", "external_ref");
                    equipment_attribute_extref = CalneVik.getJSONObjectString(values, "MasterEquipmentAttributeValue", "equipment_attribute_extref");
                    // The property master_equipment_id is filled from the JSON key "equipment_id",
                    // and asJSON writes it back under that same key.
                    master_equipment_id = CalneVik.getJSONObjectInt(values, "MasterEquipmentAttributeValue", "equipment_id");
                    equipment_attribute_id = CalneVik.getJSONObjectInt(values, "MasterEquipmentAttributeValue", "equipment_attribute_id");
                    value = CalneVik.getJSONObjectString(values, "MasterEquipmentAttributeValue", "value");
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            public int Save()
            {
                // The paths here use capital letters: "/MasterEquipmentAttributeValues" to create
                // and "/MasterEquipmentAttributeValue/{id}" to update.
                string url = getAPIPath() + (id == 0 ? "/MasterEquipmentAttributeValues" : "/MasterEquipmentAttributeValue/" + id);
                string result = PostRequest(url, asJSON());

                try
                {
                    JObject o = JObject.Parse(result);
                    if (o["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((string)o["id"]);

                    }
                }
                catch (Exception)
                {
                    // As in the other Save methods, an unparseable reply or a bad id gives -1,
                    // while id keeps its earlier value.
                    return -1;
                }
                return id;
            }
            /// <summary>
            /// The value is written under "MasterEquipmentAttributeValue".
            /// equipment_attribute_extref is read on load but is not included here.
            /// </summary>
            public string asJSON()
            {
                JObject jsonObject = new JObject(
                    new JProperty("MasterEquipmentAttributeValue", new JObject(
                            new JProperty("id", id)
                            , new JProperty("external_ref", external_ref)
                            , new JProperty("equipment_id", master_equipment_id)
                            , new JProperty("equipment_attribute_id", equipment_attribute_id)
                            , new JProperty("value", value)

                            )
                        )
                    );

                return jsonObject.ToString();

            }
        }

        /// <summary>
        /// A form definition record. It can be loaded by id or built from a JObject the caller
        /// already holds. Its status stays private and is set only by the constructor and by
        /// loading.
        /// </summary>
        public class FormBuilder
        {
            public int id { get; set; }
            public string name { get; set; }
            public DateTime created { get; set; }
            public DateTime modified{ get; set; }
            /// <summary>
            /// Private but still serialised, so a value read by assignJSON goes back out through
            /// asJSON without callers being able to change it.
            /// </summary>
            private int status { get; set; }
            public string external_ref{ get; set; }

            /// <summary>
            /// A new form starts with status 0, while the other fields keep their type defaults: id
            /// 0, null strings and DateTime.MinValue.
            /// </summary>
            public FormBuilder()
            {
                status = 0;
            }
            public FormBuilder(int FormBuilderID)
            {
                string result = getFormBuilder(FormBuilderID);
                try
                {
                    JObject values = JObject.Parse(result);
                    assignJSON(values);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            /// <summary>
            /// Lets a caller that already holds parsed JSON, such as one item of a list, build the
            /// object without another fetch.
            /// </summary>
            public FormBuilder(JObject values)
            {
                try
                {
                    assignJSON(values);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Reads all six fields from under the "FormBuilder" key, and any failure is rethrown.
            /// Both loading constructors go through here.
            /// </summary>
            private void assignJSON(JObject values)
            {
                try
                {
                    id = getJSONObjectInt(values, "FormBuilder", "id");
                    name = getJSONObjectString(values, "FormBuilder", "name");
                    created = getJSONObjectDateTime(values, "FormBuilder", "created");
                    modified = getJSONObjectDateTime(values, "FormBuilder", "modified");
                    status = getJSONObjectInt(values, "FormBuilder", "status");
                    external_ref = getJSONObjectString(values, "FormBuilder", "external_ref");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            public string asJSON()
            {
                JObject jsonObject = new JObject(
                    new JProperty("FormBuilder", new JObject(
                            new JProperty("id", id)
                            , new JProperty("name", name)
                            , new JProperty("created", created)
                            , new JProperty("modified", modified)
                            , new JProperty("status", status)   
                            , new JProperty("external_ref", external_ref)

                            )
                        )
                    );

                return jsonObject.ToString();

            }
        }

        /// <summary>
        /// A contact belonging to a site. It can be loaded by id, by external reference or from a
        /// JObject. Save checks it first, creates it or updates it, and reports server-side
        /// validation errors as ValidationFailureException.
        /// </summary>
        public class Contact
        {
            public int id { get; set; }
            public int site_id { get; set; }
            public String external_ref { get; set; }
            private int title_id { get; set; }
            public String first_name { get; set; }
            public String last_name { get; set; }
            public String salutation { get; set; }
            public String position { get; set; }
            public int department_id { get; set; }
            public String address_1 { get; set; }
            public String address_2 { get; set; }
            public String city { get; set; }
            public String county { get; set; }
            public String postcode { get; set; }
            public String mobile { get; set; }
            public String telephone { get; set; }
            public String fax { get; set; }
            public String email { get; set; }
            public String notes { get; set; }
            /// <summary>
            /// Private status, loaded and sent in JSON. It is set to 0 when a lookup reports the
            /// contact as not found.
            /// </summary>
            private int status { get; set; }
            public Contact()
            {

            }
            public Contact(int contactID)
            {
                string result = getContact(contactID);
                try
                {
                    JObject values = JObject.Parse(result);
                    assignJSON(values);

                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            /// <summary>
            /// The fetch sits inside the try, so a contact not found by this external reference
            /// gives an object with status 0 and every other field at its default, id 0 included. A
            /// later Save would therefore create the contact.
            /// </summary>
            public Contact(string extref)
            {
                try
                {
                    string result = getContact(extref);
                    JObject values = JObject.Parse(result);
                    assignJSON(values);
                }
                catch (RallatiaObjectNotFoundException)
                {
                   // Only status is set. The remaining fields keep their type defaults, so id
                   // stays 0.
                   status = 0;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// A RallatiaObjectNotFoundException raised while reading the JObject leaves status at
            /// 0. Any other failure is rethrown.
            /// </summary>
            public Contact(JObject values)
            {
                try
                {
                    assignJSON(values);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    status = 0;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Reads every public field and the private status from under "Contact". title_id is
            /// neither read here nor written by asJSON.
            /// </summary>
            private void assignJSON(JObject values)
            {
                try
                {
                    id = getJSONObjectInt(values, "Contact", "id");
                    site_id = getJSONObjectInt(values, "Contact", "site_id");
                    external_ref = getJSONObjectString(values, "Contact", "external_ref");
                    first_name = getJSONObjectString(values, "Contact", "first_name");
                    last_name = getJSONObjectString(values, "Contact", "last_name");
                    salutation = getJSONObjectString(values, "Contact", "salutation");
                    department_id = getJSONObjectInt(values, "Contact", "department_id");
                    position = getJSONObjectString(values, "Contact", "position");
                    address_1 = getJSONObjectString(values, "Contact", "address_1");
                    address_2 = getJSONObjectString(values, "Contact", "address_2");
                    city = getJSONObjectString(values, "Contact", "city");
                    county = getJSONObjectString(values, "Contact", "county");
                    postcode = getJSONObjectString(values, "Contact", "postcode");
                    telephone = getJSONObjectString(values, "Contact", "telephone");
                    mobile = getJSONObjectString(values, "Contact", "mobile");
                    fax = getJSONObjectString(values, "Contact", "fax");
                    email = getJSONObjectString(values, "Contact", "email");
                    notes = getJSONObjectString(values, "Contact", "notes");
                    status = getJSONObjectInt(values, "Contact", "status");

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Sends a DELETE to "/contact/{id}" with an empty body. The result is read from the
            /// reply, as the comment below describes.
            /// </summary>
            public Boolean Delete()
            {
                // With id 0, the request goes to "/contact/0", since nothing checks id first.
                String url = getAPIPath() + "/contact/" + id.ToString();
                string result = DeleteRequest(url, "");

                try
                {
                    JObject o = JObject.Parse(result);
                    // An Error response yields false. Success with id 0 only copies back an id. A
                    // parseable response with neither still returns true.
                    if (o["Error"] != null) return false;
                    if (o["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((string)o["id"]);

                    }
                }
                catch (Exception)
                {
                    // A response that cannot be parsed yields false too.
                    return false;
                }
                return true;
            }
            /// <summary>
            /// The only rule checked is a positive site_id. On failure it throws rather than
            /// returning false, so a caller never sees a false result.
            /// </summary>
            public  bool Validate()
            {
                // The message is JSON text that maps the field name to a list of messages. With
                // site_id 0 or -3, the exception carries the "site_id" key.
                if (site_id <= 0) throw new ValidationFailureException("{\r\n  \"site_id\": [\r\n    \"Site ID must be set\"\r\n  ]\r\n}");

                return true;
            }
            /// <summary>
            /// Unlike the other Save methods here, this one never returns -1. Validation failures,
            /// Error replies and unparseable replies all reach the caller as exceptions.
            /// </summary>
            public int Save()
            {
                // Runs before any request is built, so a contact with no site_id throws without
                // contacting the server.
                Validate();
                string url = getAPIPath() + (id == 0 ? "/contacts" : "/contact/" + id.ToString());
                string result = PostRequest(url, asJSON());

                try
                {
                    JObject o = JObject.Parse(result);
                    if (o["Success"] != null)
                    {
                        if (id == 0) id = Convert.ToInt32((string)o["id"]);

                    }
                    // Checked after Success. A reply carrying both keys may set id on a create and
                    // then still throw, with the message built by validationMessage from the
                    // reply.
                    if (o["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(o));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return id;
            }
            public string asJSON()
            {
                JObject jsonObject = new JObject(
                    new JProperty("Contact", new JObject(
                            new JProperty("id", id)
                            , new JProperty("site_id", site_id)
                            , new JProperty("external_ref", external_ref)
                            , new JProperty("first_name", first_name)
                            , new JProperty("last_name", last_name)
                            , new JProperty("salutation", salutation)
                            , new JProperty("department_id", department_id)
                            , new JProperty("position", position)
                            , new JProperty("address_1", address_1)
                            , new JProperty("address_2", address_2)
                            , new JProperty("city", city)
                            , new JProperty("county", county)
                            , new JProperty("postcode", postcode)
                            , new JProperty("telephone", telephone)
                            , new JProperty("mobile", mobile)
                            , new JProperty("fax", fax)
                            , new JProperty("email", email)
                            , new JProperty("notes", notes)
                            , new JProperty("status", status)
                            )
                        )
                    );

                return jsonObject.ToString();

            }
        }
        public partial class Job
        {
            /// <summary>
            /// The job's own id. The job_type_id setter copies it into any answers it creates, so
            /// it should be set before the type.
            /// </summary>
            public int id { get; set; }
            public int customer_id { get; set; }
            public int customer_site_id { get; set; }
            public string job_number { get; set; }
            public int contact_id { get; set; }
            public string customer_ref { get; set; }
            public DateTime provisional_datetime { get; set; }
            private int job_type_ID { get; set; }
            /// <summary>
            /// Setting the job type also brings the answer list into line with that type's
            /// questions, unless APIDisableJobTypeQuestions is set, in which case only the value is
            /// stored.
            /// </summary>
            public int job_type_id 
            {
                get
                {
                    return job_type_ID;
                }
                set
                {
                    // Stored before any fetching, so the new type id is kept even if the question
                    // lookup or parsing below throws.
                    job_type_ID = value;
                    // assign job questions...
                    if (APIDisableJobTypeQuestions) return;
                    // get all the questions for the job
                    List<JobQuestion> theList = new List<JobQuestion>();
                    // The question list for the new type is fetched on every set. A null reply
                    // leaves theList empty, so the removal step below clears every existing
                    // answer.
                    string result = getJobTypeQuestionList(value);
                    if (result != null)
                    {
                        // The reply must be a JSON array of question objects. Otherwise
                        // JArray.Parse or the cast below throws out of the setter.
                        JArray questions = JArray.Parse(result);
                        int max = questions.Count;
                        for (int n = 0; n < max; n++)
                        {
                            JObject questionDetails = (JObject)questions[n];
                            // convert from JSON to question object
                            JobQuestion question = new JobQuestion();
                            // Each question is read with an empty object name, as the fields are
                            // read straight from the array element rather than from a wrapper key.
                            question.id = getJSONObjectInt(questionDetails, "", "id");
                            question.external_ref = getJSONObjectString(questionDetails, "", "external_ref");
                            question.field_name = getJSONObjectString(questionDetails, "", "field_name");
                            question.field_type = getJSONObjectString(questionDetails, "", "field_type");
                            question.cake_params = getJSONObjectString(questionDetails, "", "cake_params");
                            question.created = getJSONObjectDateTime(questionDetails, "", "created");
                            question.modified = getJSONObjectDateTime(questionDetails, "", "modified");
                            theList.Add(question);

                        }
                    }

                    // remove any answers that are only for now removed questions...
                    for (int n = answer.Count - 1; n > -1; n--)
                    {
                        // Walks the list from the end so that RemoveAt does not shift entries that
                        // are still to be checked. Answers whose question is not in the new list
                        // are dropped.
                        JobAnswer existingAnswer = answer[n];
                        if (!theList.Exists(x => x.id == existingAnswer.job_question_id))
                        {
                            answer.RemoveAt(n);
                        }
                    }
                    // add new questions as answers...
                    foreach (JobQuestion theQuestion in theList)
                    {
                        // Only questions with no existing answer get a new one, so answers that
                        // are kept hold their values. For example, answers for questions 3 and 5
                        // and a list of 5 and 7 leave answers for 5 and 7.
                        if (!answer.Exists(x => x.job_question_id == theQuestion.id))
                        {
                            JobAnswer theAnswer = new JobAnswer();
                            // Uses the id held at this moment. On a new job that is 0, and setting
                            // id afterwards does not update these answers.
                            theAnswer.job_id = id;
                            theAnswer.job_question_id = theQuestion.id;
                            theAnswer.external_ref = theQuestion.external_ref;
                            answer.Add(theAnswer);
                        }
                    }


                }
            }
            public int status_id { get; set; }
            public DateTime date_completed { get; set; }
            public int invoice_status_id { get; set; }
            public String notes { get; set; }
            private int status { get; set; }
            public DateTime modified { get; set; }
            public string external_ref { get; set; }
            /// <summary>
            /// Child collections. The parameterless constructor and the not-found path create them
            /// empty. The job_type_id setter needs answer to be a list already.
            /// </summary>
            public List<JobEquipment> equipment { get; set; }
            public List<JobExtra> extra { get; set; }   
            public List<JobAnswer> answer { get; set; }
            public List<JobPartToFit> partstofit { get; set; }

            public DateTime attend_by_datetime { get; set; }
            public DateTime complete_by_datetime { get; set; }

            public int raised_by_user_id { get; set; }

            public int raised_by_personnel_id { get; set; }
            public int parent_job_id { get; set; }

            public string permitted_workbook_ids { get; set; }

            /// <summary>
            /// Gives a new unsaved job empty child lists and MinValue dates. It does not set
            /// job_type_id, so no question lookup runs here.
            /// </summary>
            public Job()
            {
                external_ref = "";
                provisional_datetime = DateTime.MinValue;
                status = 0;
                status_id = 0;
                invoice_status_id = 0;
                date_completed = DateTime.MinValue;
                modified = DateTime.MinValue;
                attend_by_datetime = DateTime.MinValue;
                complete_by_datetime = DateTime.MinValue;
                raised_by_user_id = 0;
                raised_by_personnel_id = 0;
                equipment = new List<JobEquipment>();
                extra = new List<JobExtra>();
                answer = new List<JobAnswer>();
                partstofit = new List<JobPartToFit>();
                parent_job_id = 0;
                permitted_workbook_ids = "";
            }
            /// <summary>
            /// Looks the job up by external reference inside the try, so a not-found result is
            /// handled below rather than reaching the caller.
            /// </summary>
            public Job(string extref)
            {
                try
                {
                    string result = getJob(extref);
                    assignJSON(result);
                }
                catch (RallatiaObjectNotFoundException)
                {
                    // Resets the fields to the parameterless defaults with id 0, so the object can
                    // be filled in and saved as a new job. Fields not listed here, such as
                    // customer_id or contact_id, are not reassigned.
                    id = 0;
                    external_ref = "";
                    provisional_datetime = DateTime.MinValue;
                    status = 0;
                    status_id = 0;
                    invoice_status_id = 0;
                    date_completed = DateTime.MinValue;
                    modified = DateTime.MinValue;
                    attend_by_datetime = DateTime.MinValue;
                    complete_by_datetime = DateTime.MinValue;
                    equipment = new List<JobEquipment>();
                    extra = new List<JobExtra>();
                    answer = new List<JobAnswer>();
                    partstofit = new List<JobPartToFit>();
                    raised_by_user_id = 0;
                    raised_by_personnel_id = 0;
                    parent_job_id = 0;
                    permitted_workbook_ids = "";
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            /// <summary>
            /// Loads by numeric id. Unlike the external-reference constructor, it has no not-found
            /// fallback, and any failure from assignJSON is rethrown.
            /// </summary>
            public Job(int jobID)
            {
                string result = getJob(jobID);
                try
                {
                    assignJSON(result);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
        }
    }

}
