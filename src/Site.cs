/*
 * Adds JSON output for a site and calls on records tied to it. The add methods post a child
 * object's asJSON to a URL built from the site id, copy the returned id onto that object when the
 * response has Success, and throw ValidationFailureException when it has Error. The list methods
 * fetch a JSON array for the site and build one object per row. Contacts and customers are built
 * from the row id alone, while equipment and tasks are built from the row itself.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

namespace MiroVio
{
    public partial class CalneVik
    {
        #region Site Class

        public partial class Site
        {
            /// <summary>
            /// Always includes id, even when it is 0. The two flags are sent as 1 or 0, and a null
            /// auto_email_addresses is sent as "".
            /// </summary>
            public string asJSON()
            {
                JObject theSite = new JObject(new JProperty("Site",
                     new JObject(
                          new JProperty("id", this.id),
                          new JProperty("external_ref", this.external_ref),
                          new JProperty("name", this.name),
                          new JProperty("address_1", this.address_1),
                          new JProperty("address_2", this.address_2),
                          new JProperty("city", this.city),
                          new JProperty("county", this.county),
                          new JProperty("postcode", this.postcode),
                          new JProperty("country", this.country),
                          new JProperty("telephone", this.telephone),
                          new JProperty("what_three_words", this.what_three_words),
                          new JProperty("fax", this.fax),
                          new JProperty("email", this.email),
                          new JProperty("site_hidden", site_hidden ? 1 : 0),
                          new JProperty("site_notes", this.site_notes),
                          new JProperty("site_ref", this.site_ref),
                          new JProperty("notes", this.notes),
                          new JProperty("hazards", this.hazards),
                          new JProperty("auto_email_enabled", auto_email_enabled ? 1 : 0),
                          new JProperty("auto_email_addresses", auto_email_addresses == null ? "" : auto_email_addresses),
                          new JProperty("status", this.status)
                          )));
                return theSite.ToString();
            }

            /// <summary>
            /// Posts to /site/{id}/contacts and returns newContact.id. That id is unchanged when
            /// the response has no Success key.
            /// </summary>
            public int addContact(Contact newContact)
            {
                String url = getAPIPath() + "/site/" + id + "/contacts";
                string responseBody = PostRequest(url, newContact.asJSON());

                try
                {
                    JObject responseJSON = JObject.Parse(responseBody);

                    if (responseJSON["Success"] != null)
                    {
                        // Overwrites any id the contact already had.
                        newContact.id = Convert.ToInt32((string)responseJSON["id"]);
                    }

                    if (responseJSON["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(responseJSON));
                    }

                }
                catch (Exception e) { throw e; }

                return (newContact.id);
            }


            /// <summary>
            /// Each Contact is built from its id alone through Contact(int). The row's other fields
            /// are not used.
            /// </summary>
            public List<Contact> getContacts()
            {
                List<Contact> contactList = new List<Contact>();

                string responseBody = getSiteContacts(id);

                JArray responseJSON = JArray.Parse(responseBody);
                for (int i = 0, l = responseJSON.Count; i < l; i++)
                {
                    JObject arrayRow = (JObject)responseJSON[i];
                    int theID = getJSONObjectInt(arrayRow, string.Empty, "id");
                    Contact newContact = new Contact(theID);
                    contactList.Add(newContact);
                }

                return contactList;
            }

            /// <summary>
            /// Same approach as getContacts: each Customer is built from its id alone through
            /// Customer(int).
            /// </summary>
            public List<Customer> getCustomers()
            {
                List<Customer> customerList = new List<Customer>();

                string responseBody = getSiteCustomers(id);

                JArray responseJSON = JArray.Parse(responseBody);
                for (int i = 0, l = responseJSON.Count; i < l; i++)
                {
                    JObject arrayRow = (JObject)responseJSON[i];
                    int theID = getJSONObjectInt(arrayRow, string.Empty, "id");
                    Customer newCustomer = new Customer(theID);
                    customerList.Add(newCustomer);
                }

                return customerList;
            }


            /// <summary>
            /// The body is the equipment's own asJSON, which carries its own site_id and attribute
            /// values, while the URL uses this site's id. On Success, newEquipment.id is set from
            /// the response.
            /// </summary>
            public int addEquipment(Equipment newEquipment)
            {
                String url = getAPIPath() + "/site/" + id + "/equipments";
                string responseBody = PostRequest(url, newEquipment.asJSON());

                try
                {
                    JObject responseJSON = JObject.Parse(responseBody);

                    if (responseJSON["Success"] != null)
                    {
                        newEquipment.id = Convert.ToInt32((string)responseJSON["id"]);
                    }

                    if (responseJSON["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(responseJSON));
                    }

                }
                catch (Exception e) { throw e; }

                return (newEquipment.id);
            }


            public List<Equipment> getEquipments()
            {
                List<Equipment> equipmentList = new List<Equipment>();

                string responseBody = getSiteEquipments(id);

                JArray responseJSON = JArray.Parse(responseBody); // Array of Equipment
                for (int i = 0, l = responseJSON.Count; i < l; i++)
                {
                    JObject arrayRow = (JObject)responseJSON[i];
                    // Each row is wrapped under "Equipment" because assignJSON reads every field
                    // from that container. The one-argument constructor also fetches attribute
                    // values, so each row costs one more request.
                    Equipment newEquipment = new Equipment(new JObject(new JProperty("Equipment", arrayRow)));
                    equipmentList.Add(newEquipment);
                }
                return equipmentList;
            }

            /// <summary>
            /// Same pattern as addEquipment, posting the task's asJSON to /site/{id}/tasks and
            /// setting newSiteTask.id on Success.
            /// </summary>
            public int AddSiteTask(SiteTask newSiteTask)
            {
                String url = getAPIPath() + "/site/" + id + "/tasks";
                string responseBody = PostRequest(url, newSiteTask.asJSON());

                try
                {
                    JObject responseJSON = JObject.Parse(responseBody);

                    if (responseJSON["Success"] != null)
                    {
                        newSiteTask.id = Convert.ToInt32((string)responseJSON["id"]);
                    }

                    if (responseJSON["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(responseJSON));
                    }

                }
                catch (Exception e) { throw e; }

                return (newSiteTask.id);
            }

            /// <summary>
            /// A null response gives an empty list. Rows are passed to SiteTask(JObject) as they
            /// are, without a wrapper.
            /// </summary>
            public List<SiteTask> getActiveSiteTasks()
            {
                List<SiteTask> siteTaskList = new List<SiteTask>();

                string responseBody = getSiteActiveTasks(id);
                if (responseBody != null)
                {
                    JArray responseJSON = JArray.Parse(responseBody); // Array of Site tasks
                    for (int i = 0, l = responseJSON.Count; i < l; i++)
                    {
                        JObject arrayRow = (JObject)responseJSON[i];
                        SiteTask newSiteTask = new SiteTask(arrayRow);
                        siteTaskList.Add(newSiteTask);
                    }
                }
                return siteTaskList;
            }
            public List<SiteTask> getSiteTasksByExtRef(string extref)
            {
                List<SiteTask> siteTaskList = new List<SiteTask>();

                // Qualified with CalneVik because the unqualified name would resolve to this Site
                // method, whose single string parameter does not fit these arguments.
                string responseBody = CalneVik.getSiteTasksByExtRef(id, extref);

                if (responseBody != null)
                {
                    JArray responseJSON = JArray.Parse(responseBody); // Array of Site tasks
                    for (int i = 0, l = responseJSON.Count; i < l; i++)
                    {
                        JObject arrayRow = (JObject)responseJSON[i];
                        SiteTask newSiteTask = new SiteTask(arrayRow);
                        siteTaskList.Add(newSiteTask);
                    }
                }
                return siteTaskList;
            }

            /// <summary>
            /// Posts {"EntityAnswer": {"value": value}} to
            /// /saveentityanswer/site/{id}/{entityQuestionID}. It returns true unless the response
            /// has Error, in which case it throws. The Success branch does nothing.
            /// </summary>
            public bool updateExtraAnswerContact(int entityQuestionID, string value)
            {
                String url = getAPIPath() + "/saveentityanswer/site/" + id + "/" + entityQuestionID;
                JObject postData = new JObject(new JProperty("EntityAnswer",
                     new JObject(new JProperty("value", value))));
                string responseBody = PostRequest(url, postData.ToString());
                try
                {
                    JObject responseJSON = JObject.Parse(responseBody);

                    if (responseJSON["Success"] != null)
                    {
                    }

                    if (responseJSON["Error"] != null)
                    {
                        throw new ValidationFailureException(validationMessage(responseJSON));
                    }

                }
                catch (Exception e) { throw e; }

                return true;
            }
        }
        #endregion
    }
}
