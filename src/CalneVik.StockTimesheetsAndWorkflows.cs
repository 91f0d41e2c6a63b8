using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiroVio
{
	public partial class CalneVik
	{
		#region Objects

		#region Store
		//--------------------------------------------------------------
		// MiroVio.Store
		/// <summary>
		/// A Store represents an equipment container on a vehicle or space that has
		/// an ID attached to it on the MiroVio server, and which can be used
		/// to move equipment quantities in and out of it, or just get its details.
		/// </summary>
		public partial class Store
		{
			/// <summary>
			/// StockMovements are saved against the Store to which they are inserted
			/// </summary>
			/// <returns>True on success, false on failure.</returns>
			public bool saveStockMovements()
			{
				// Every movement in the store's list is sent in one request as a single JSON
				// array. An empty list still posts "[]".
				JArray all = new JArray();
				foreach (StockMovement sm in stockMovements)
				{
					all.Add(sm.asJSONObject());
				}

				string sendJSON = all.ToString();
				// The URL uses this Store's id, not the store_id of each movement, so every
				// movement in the batch is posted under this store.
				string url = CalneVik.getAPIPath()
						+ "/stockmovements/" + id.ToString();
				string results = CalneVik.PostRequest(url, sendJSON);

				try
				{
					JObject r = JObject.Parse(results);
					// The presence of the "Success" key alone means success; its value is never
					// read.
					if (r["Success"] != null)
					{
						return true;
					}
					else if (r["Error"] != null)
					{
						// The server reports an unchanged store as an error with this exact text.
						// It is treated as a plain false rather than a validation failure, so
						// callers can tell "nothing to do" apart from rejected data.
						if ((string)r["Error"] == "No records changed") return false;
						throw new CalneVik.ValidationFailureException(CalneVik.validationMessage(r));
					}
				}
				catch (Exception e)
				{
					throw e;
				}

				// This is reached when the response has neither "Success" nor "Error". That case
				// is also reported as false, the same as "No records changed".
				return false;
			}
		};
		#endregion

		#region StockMovement
		//--------------------------------------------------------------
		// MiroVio.StockMovement
		/// <summary>
		/// The stockmovement object
		/// </summary>
		public class StockMovement
		{
			/// <summary>
			/// The ID of the Job owning the stock movement
			/// </summary>
			public int job_id { get; set; }

			/// <summary>
			/// The Workforce ID of the stocked Product
			/// </summary>
			public int product_id { get; set; }

			/// <summary>
			/// The Workforce ID of the Store to deplete or stock
			/// </summary>
			public int store_id { get; set; }

			/// <summary>
			/// The Personnel detail affected by the stock movement
			/// </summary>
			public int personnel_detail_id { get; set; }

			/// <summary>
			/// The quantity of the equipment to move
			/// </summary>
			public int qty { get; set; }

			/// <summary>
			/// The return value - if negative, the stock replaced is also logged, 
			/// if positive the stock returned is also logged.
			/// </summary>
			public string returnVal { get; set; }

			/// <summary>
			/// The notes for the movement - automatically generated if none is specified.
			/// </summary>
			public string notes { get; set; }

			/// <summary>
			/// The date the stock movement was created - formatted yyyy-MM-dd HH:mm:ss
			/// </summary>
			public string date_created { get; set; }

			/// <summary>
			/// The reference to an external system, if any
			/// </summary>
			public string external_ref { get; set; }

			/// <summary>
			/// Operation-defined enumeration
			/// </summary>
			public enum MovementTypes
			{
				ABSOLUTE,
				RELATIVE
			}

			/// <summary>
			/// This is either Absolute or Relative.  Absolute sets the Store value
			/// to the quantity specifies, Relative adds (or subtracts) the quantity
			/// to the Store's current value.
			/// </summary>
			public MovementTypes type { get; set; }

			/// <summary>
			/// Creates a StockMovement, which cannot be used to *create* stock, only
			/// redistribute or deplete.
			/// </summary>
			/// <param name="job_id">The job ID which owns the stock movement</param>
			/// <param name="storeID">The stockpile to deplete</param>
			/// <param name="personnel_id">The personnel detail</param>
			/// <param name="product_id">The equipment ID to move out of the stockpile</param>
			/// <param name="quantity">The quantity of stock to move</param>
			/// <param name="type">Absolute or Relative</param>
			public StockMovement(int job_id, int storeID, int personnel_id, int product_id, int quantity, MovementTypes type)
			{
				this.job_id = job_id;
				this.store_id = storeID;
				this.personnel_detail_id = personnel_id;
				this.product_id = product_id;
				this.qty = quantity;
				// This overload stamps the moment the movement is created; use the overload that
				// takes date_created to record another.
				this.date_created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				this.type = type;

				// These defaults make sure no null string is ever serialised. The return value
				// starts as "0", and the external reference and notes start empty.
				this.returnVal = "0";
				this.external_ref = "";
				this.notes = "";
			}

			/// <summary>
			/// Creates a StockMovement, which cannot be used to *create* stock, only
			/// redistribute or deplete.
			/// </summary>
			/// <param name="job_id">The job ID which owns the stock movement</param>
			/// <param name="storeID">The stockpile to deplete</param>
			/// <param name="personnel_id">The personnel detail</param>
			/// <param name="product_id">The equipment ID to move out of the stockpile</param>
			/// <param name="quantity">The quantity of stock to move</param>
			/// <param name="type">Absolute or Relative</param>
			/// <param name="date_created">The date the stock was shifted</param>
			public StockMovement(int job_id, int storeID, int personnel_id, int product_id, int quantity, MovementTypes type, DateTime date_created)
			{
				this.job_id = job_id;
				this.store_id = storeID;
				this.personnel_detail_id = personnel_id;
				this.product_id = product_id;
				this.qty = quantity;
				// The format "yyyy-MM-dd HH:mm:ss" has no offset or zone, so the server receives
				// the local wall-clock value exactly as given.
				this.date_created = date_created.ToString("yyyy-MM-dd HH:mm:ss");
				this.type = type;

				this.returnVal = "0";
				this.external_ref = "";
				this.notes = "";
			}

			/// <summary>
			/// This saves the StockMovements of the Store to the Workforce server.
			/// </summary>
			public bool Save()
			{
				// A single movement is posted to the same endpoint as a batch, keyed by its own
				// store_id. Here the body is one wrapped object rather than an array.
				string url = CalneVik.getAPIPath()
						+ "/stockmovements/" + store_id.ToString();
				string results = CalneVik.PostRequest(url, asJSON());
				try
				{
					JObject r = JObject.Parse(results);
					if (r["Success"] != null)
					{
						return true;
					}
					else if (r["Error"] != null)
					{
						// Any "Error" raises an exception here, including "No records changed",
						// which saveStockMovements turns into false instead.
						throw new CalneVik.ValidationFailureException(CalneVik.validationMessage(r));
					}
				}
				catch (Exception e)
				{
					throw e;
				}

				// A response with neither "Success" nor "Error" returns false without throwing.
				return false;
			}

			/// <summary>
			/// Get a JSON string representation of the object
			/// </summary>
			/// <returns>A JSON string representation of the Store</returns>
			public string asJSON()
			{
				return asJSONObject().ToString();

			}

			/// <summary>
			/// Get a JSON object representation of the StockMovement object
			/// </summary>
			/// <returns>A JSON object representation of the StockMovement object</returns>
			public JObject asJSONObject()
			{
				// The fields are nested under a "StockMovement" key. The server reads this
				// wrapper, and saveStockMovements relies on it when it places each object into the
				// array.
				JObject so = new JObject(new JProperty("StockMovement",
						new JObject(new JProperty("job_id", this.job_id), 
							new JProperty("product_id", this.product_id),
							new JProperty("store_id", this.store_id),
							new JProperty("personnel_detail_id", this.personnel_detail_id),
							new JProperty("qty", this.qty),
							new JProperty("type", this.type == MovementTypes.ABSOLUTE ? "absolute" : "relative"),
							new JProperty("return", this.returnVal),
							new JProperty("notes",this.notes),
							new JProperty("date_created",this.date_created),
							new JProperty("external_ref", this.external_ref)
						)));
				return so;
			}
		};
		#endregion

		#region Timesheet
		//--------------------------------------------------------------
		// MiroVio.Timesheet
		/// <summary>
		/// Feed from ~/timesheet/fetch/?incomplete:false|true&approved:false|true&exported:false|true&export_date:2013-01-02/2016-01-01&job_id:1,2,3,4&date:2016-01-01/2016-01-02&personnel_id:444
		/// </summary>
		public class Timesheet
		{
			/// <summary>
			/// The Workforce ID for this timesheet
			/// </summary>
			public int id { get; set; }

			/// <summary>
			/// The personnel this timesheet refers to
			/// </summary>
			public int personnel_detail_id { get; set; }

			/// <summary>
			/// The date to which this timesheet refers
			/// </summary>
			public DateTime date { get; set; }

			/// <summary>
			/// Whether this timesheet is complete
			/// </summary>
			public bool complete { get; set; }

			/// <summary>
			/// Whether this timesheet is approved to be exported 
			/// </summary>
			public bool approved { get; set; }

			private bool exportED;
			/// <summary>
			/// Whether this timsheet has been exported and can no longer be exported again
			/// If, for any reason, you need to export something again, call timesheet.mark_as_not_exported($timesheet_id) via Direct API
			/// </summary>
			public bool exported
			{
				get { return exportED; }
				set
				{
					// Only a change from false to true does anything here. Assigning false is
					// ignored, so this property can never clear the exported flag once it is set.
					if (value == true)
					{
						if (exportED != value)
						{
							// The local flag is set before the server call. If the post or the
							// parse throws, the object still reads as exported, and a second
							// assignment of true will not retry the call.
							exportED = value;
							// A timesheet with no server id (0 or negative) only changes the local
							// flag and never contacts the server.
							if (id > 0)
							{
								String url = CalneVik.getAPIPath()
										+ "/timesheet/" + id.ToString()
										+ "/exported";

								// The request body is a fixed string. The path alone tells the
								// server which timesheet to mark as exported.
								String response = CalneVik.PostRequest(url, "Blah");
								JObject result = JObject.Parse(response);
								try
								{
									JObject r = JObject.Parse(response);
									// Only an "Error" key raises an exception. A response that has
									// neither "Success" nor "Error" is accepted without complaint.
									if (r["Error"] != null)
									{
										throw new CalneVik.ValidationFailureException(CalneVik.validationMessage(r));
									}
								}
								catch (Exception e)
								{
									throw e;
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// The date the timesheet was exported
			/// </summary>
			public DateTime export_date { get; set; }

			/// <summary>
			/// The date the timesheet was first created
			/// </summary>
			public DateTime created { get; set; }

			/// <summary>
			/// The date the timesheet was last modified
			/// </summary>
			public DateTime modified { get; set; }

			/// <summary>
			/// List of timesheet activities completed for this day, including travel and 
			/// job activities
			/// </summary>
			public List<TimesheetActivity> activities { get; set; }

			/// <summary>
			/// List of extended info questions answered for this timesheet, if any.
			/// </summary>
			public List<TimesheetAnswer> answers { get; set; }


			/// <summary>
			/// List of expenses attached to this day
			/// </summary>
			public List<TimesheetExpense> expenses { get; set; }

			/// <summary>
			/// Generate a PDF for the timesheet and get the PDF as a Base-64 encoded 
			/// string
			/// </summary>
			/// <returns>The PDF encoded as a base-64 string</returns>
			public string getPDFasBase64()
			{
				String results = "";
				try
				{
					// The PDF fetch and the parse both throw on failure. The value under "PDF" is
					// returned as the server sent it, already base-64 encoded.
					string timesheetJSON = getTimesheetPDF(this.id);
					JObject json = JObject.Parse(timesheetJSON);
					// An empty object key means the "PDF" value is read from the top level of the
					// response, not from inside a wrapper.
					results = getJSONObjectString(json, "", "PDF");
				}
				catch (Exception e)
				{
					throw e;
				}

				return results;
			}
		};
		#endregion

		#region TimesheetActivity
		//--------------------------------------------------------------
		// MiroVio.TimesheetActivity
		/// <summary>
		/// Timesheet;Activity info
		/// </summary>
		public class TimesheetActivity
		{
			/// <summary>
			/// ID of the timesheet activity
			/// </summary>
			public int id { get; set; }

			/// <summary>
			/// ID of the owning timesheet
			/// </summary>
			public int timesheet_id { get; set; }

			/// <summary>
			/// Start date and time of activity
			/// </summary>
			public DateTime start_datetime { get; set; }

			/// <summary>
			/// Finish date and time of activity
			/// </summary>
			public DateTime end_datetime { get; set; }

			/// <summary>
			/// Day of week of activity
			/// </summary>
			public int day_of_week { get; set; }

			/// <summary>
			/// Type of activity (Travel, lumpy)
			/// </summary>
			public int type_of_activity { get; set; }

			/// <summary>
			/// ID of the job schedule item for this activity
			/// </summary>
			public int job_schedule_id { get; set; }

			/// <summary>
			/// ID of the activity type
			/// </summary>
			public int activity_type_id { get; set; }

			/// <summary>
			/// Description of the task
			/// </summary>
			public string description { get; set; }

			/// <summary>
			/// Personnel-added notes for this task
			/// </summary>
			public string notes { get; set; }

			/// <summary>
			/// The rate ID that the Personnel has notated this task should be paid at.
			/// Rates are set in the Timesheet Rates section of the web app.
			/// </summary>
			public int timesheet_rate_id { get; set; }

			/// <summary>
			/// True if this is a lumpy activity
			/// </summary>
			public int minutes_only { get; set; }

			/// <summary>
			/// The number of minutes spent at this activity
			/// </summary>
			public int minutes_spent { get; set; }

			/// <summary>
			/// The date this activity was created on the Workforce server
			/// </summary>
			public DateTime created { get; set; }

			/// <summary>
			/// The date the last modification to this activity was last made on Workforce
			/// </summary>
			public DateTime modified { get; set; }
		};
		#endregion

		#region TimesheetAnswer
		//--------------------------------------------------------------
		// MiroVio.TimesheetAnswer
		/// <summary>
		/// MiroVio.TimesheetAnswer
		/// </summary>
		public class TimesheetAnswer
		{
			/// <summary>
			/// The Extended info answer ID
			/// </summary>
			public int id { get; set; }

			/// <summary>
			/// The Timesheet ID to which this answer belongs
			/// </summary>
			public int timesheet_id { get; set; }

			/// <summary>
			/// The Question Type ID
			/// </summary>
			public int question_type_id { get; set; }

			/// <summary>
			/// The question field name
			/// </summary>
			public string field_name { get; set; }

			/// <summary>
			/// The question field type
			/// </summary>
			public string field_type { get; set; }

			/// <summary>
			/// The default-set answer to this question
			/// </summary>
			public string default_answer { get; set; }

			/// <summary>
			/// True if this question is mandatory
			/// </summary>
			public bool required { get; set; }

			/// <summary>
			/// True if this field is read-only (ie, pre-filled with data)
			/// </summary>
			public bool read_only { get; set; }

			/// <summary>
			/// True if this question has any codes, options or reasons as answers
			/// </summary>
			public bool extended_info { get; set; }

			/// <summary>
			/// True if this question is a long text field with multiple lines
			/// </summary>
			public bool multiple_lines { get; set; }

			/// <summary>
			/// The numeric order this question is obtained from the server
			/// </summary>
			public int order { get; set; }
			/// <summary>
			/// A string containing a JSON object representation of any parameters
			/// specified by the server upon form creation
			/// </summary>
			public string cake_params { get; set; }

			/// <summary>
			/// A string containing any reference that the API Client specified
			/// upon form creation, which is suitable for referring back to local
			/// records.  Limited to 16 characters.
			/// </summary>
			public string external_ref { get; set; }

			/// <summary>
			/// The user-entered value for the answer, if any (eg, a textbox string)
			/// </summary>
			public string value { get; set; }

			/// <summary>
			/// The date this answer was last modified
			/// </summary>
			public DateTime modified { get; set; }

			/// <summary>
			/// If options are specified for this answer, they're in here and should
			/// be selectable
			/// </summary>
			public List<string> options { get; set; }

			/// <summary>
			/// Any longtexts to put in drop-down menus for this question, if any.
			/// </summary>
			public List<string> longtexts { get; set; }

			/// <summary>
			/// Any codes to put in drop-down menus for this question, if any.
			/// </summary>
			public List<string> codes { get; set; }

			/// <summary>
			/// Any reasons to put in drop-down menus for this question, if any.
			/// </summary>
			public List<string> reasons { get; set; }

			public Dictionary<string, string> triggerRA { get; set; }

			/// <summary>
			/// Constructor for fields based on JSON formats
			/// </summary>
			/// <param name="answer">The JSON object containing the details</param>
			public TimesheetAnswer(JObject answer) { assignJSON(answer); }
			/// <summary>
			/// Answer fields come from "TimesheetAnswer" and question fields from
			/// "ObjectTypeQuestion", so the input must contain both wrappers. The list arrays are
			/// read from the top level of the object.
			/// </summary>
			private void assignJSON(JObject values)
			{
				id = getJSONObjectInt(values, "TimesheetAnswer", "id");
				timesheet_id = getJSONObjectInt(values, "TimesheetAnswer", "timesheet_id");
				question_type_id = getJSONObjectInt(values, "ObjectTypeQuestion", "question_type_id");
				field_name = getJSONObjectString(values, "ObjectTypeQuestion", "field_name");
				field_type = getJSONObjectString(values, "ObjectTypeQuestion", "field_type");
				default_answer = getJSONObjectString(values, "ObjectTypeQuestion", "default_answer");
				required = getJSONObjectBool(values, "ObjectTypeQuestion", "required");
				read_only = getJSONObjectBool(values, "ObjectTypeQuestion", "read_only");
				extended_info = getJSONObjectBool(values, "ObjectTypeQuestion", "extended_info");
				multiple_lines = getJSONObjectBool(values, "ObjectTypeQuestion", "multiple_lines");
				order = getJSONObjectInt(values, "ObjectTypeQuestion", "order");
				cake_params = getJSONObjectString(values, "ObjectTypeQuestion", "cake_params");
				external_ref = getJSONObjectString(values, "ObjectTypeQuestion", "external_ref");
				value = getJSONObjectString(values, "TimesheetAnswer", "value");
				modified = getJSONObjectDateTime(values, "TimesheetAnswer", "modified");

				// The lists are created only when they are null, so calling assignJSON again on
				// the same object appends to the existing entries instead of replacing them.
				if (options == null) options = new List<string>();
				if (codes == null) codes = new List<String>();
				if (longtexts == null) longtexts = new List<String>();
				if (reasons == null) reasons = new List<string>();
				if (triggerRA == null) triggerRA = new Dictionary<string, string>();

				if (values["options"] != null)
				{
					// This cast expects an array. A non-array "options" value throws
					// InvalidCastException, and the same is true of the three lists below.
					JArray a = (JArray)values["options"];
					for (int i = 0; i < a.Count; i++)
					{
						// Each element is stored through ToString(). Plain strings keep their
						// text, while nested objects or arrays are stored as their JSON text.
						options.Add(a[i].ToString());
					}
				}

				if (values["longtexts"] != null)
				{
					JArray a = (JArray)values["longtexts"];
					for (int i = 0; i < a.Count; i++)
					{
						longtexts.Add(a[i].ToString());
					}
				}

				if (values["codes"] != null)
				{
					JArray a = (JArray)values["codes"];
					for (int i = 0; i < a.Count; i++)
					{
						codes.Add(a[i].ToString());
					}
				}

				if (values["reasons"] != null)
				{
					JArray a = (JArray)values["reasons"];
					for (int i = 0; i < a.Count; i++)
					{
						reasons.Add(a[i].ToString());
					}
				}

				if (values["triggerRA"] != null)
				{
					// A triggerRA that is present but not an object, for example an empty array,
					// is silently ignored, and the dictionary stays empty.
					if (values["triggerRA"] is JObject)
					{
						JObject o = (JObject)values["triggerRA"];
						foreach (KeyValuePair<string, JToken> item in o)
						{
							// Dictionary.Add throws on a key that is already present. That only
							// matters if assignJSON runs twice on the same instance, because the
							// dictionary is never cleared.
							triggerRA.Add(item.Key, ((JToken)item.Value).ToString());
						}
					}
				}

			}
		};
		#endregion

		#region TimesheetExpense
		//--------------------------------------------------------------
		// MiroVio.TimesheetExpense
		/// <summary>
		/// MiroVio.TimesheetExpense
		/// </summary>
		public class TimesheetExpense
		{
			/// <summary>
			/// The Workforce ID for the expense
			/// </summary>
			public int id { get; set; }

			/// <summary>
			/// The owning Timesheet ID
			/// </summary>
			public int timesheet_id { get; set; }

			/// <summary>
			/// The date this expense was incurred
			/// </summary>
			public DateTime date { get; set; }

			/// <summary>
			/// The day of the week for this expense
			/// </summary>
			public int day_of_week { get; set; }

			/// <summary>
			/// The job-schedule item attached to this expense, if any
			/// </summary>
			public int job_schedule_id { get; set; }

			/// <summary>
			/// The Activity Type of this expense, if any
			/// </summary>
			public int activity_type_id { get; set; }
			
			/// <summary>
			/// The description for this expense, if any
			/// </summary>
			public string description { get; set; }

			/// <summary>
			/// Personnel-added notes for this expense, if any
			/// </summary>
			public string notes { get; set; }

			/// <summary>
			/// Supplier name for this expense, if any
			/// </summary>
			public string supplier { get; set; }

			/// <summary>
			/// The financial amount for this expense
			/// </summary>
			public double amount { get; set; }

			/// <summary>
			/// The Base-64 encoded version of the expense photo for the purposes
			/// of uploading to the Workforce server.  This always reads back as
			/// an empty string.
			/// </summary>
			public string photo { get; set; }

			/// <summary>
			/// Creation date of this expense
			/// </summary>
			public DateTime created { get; set; }

			/// <summary>
			/// The date of modification for this expense. On the client side it can be used as the basis for incremental user fetches.
			/// </summary>
			public DateTime modified { get; set; }
		};
		#endregion

		#region ValidationFailureException
		//--------------------------------------------------------------
		// MiroVio.ValidationFailureException
		/// <summary>
		/// The exception thrown when the Workforce server responds to a GET request
		/// with an indication that the data was not valid or could not be saved to
		/// server.
		/// </summary>
		public class ValidationFailureException : Exception
		{
			/// <summary>
			/// No-arguments constructor
			/// </summary>
			public ValidationFailureException() { }
			/// <summary>
			/// Create with specified message
			/// </summary>
			/// <param name="message">The message to put in the Exception object</param>
			public ValidationFailureException(string message) : base(message) { }
			/// <summary>
			/// Create with the "inner exception" specified
			/// </summary>
			/// <param name="message">The message to put in the Exception object</param>
			/// <param name="inner">The inner exception causing the failure</param>
			public ValidationFailureException(string message, Exception inner) : base(message, inner) { }
		}
		#endregion

		#region Workflow
		//--------------------------------------------------------------
		// MiroVio.Workflow
		/// <summary>
		/// A well-defined set of processes for use with Job Types
		/// </summary>
		public class Workflow
		{
			/// <summary>
			/// The ID of this Workflow on Workforce.  Entering an ID of "0" creates a new
			/// WorkSection on Workforce.
			/// </summary>
			public int id { get; set; }
			/// <summary>
			/// The name of this Workflow, eg "Job Completion"
			/// </summary>
			public string name { get; set; }
			/// <summary>
			/// Status is private. It is only filled from server JSON and echoed back unchanged when
			/// saving.
			/// </summary>
			private int status { get; set; }
			/// <summary>
			/// The creation date of this Workflow
			/// </summary>
			public DateTime created { get; private set; }
			/// <summary>
			/// Any external reference that a client wants to place against this Workflow
			/// </summary>
			public string external_ref { get; set; }

			/// <summary>
			/// Creates a new Workflow.  Save() or Validate() must be called to ensure 
			/// validity of data fields.
			/// </summary>
			public Workflow()
			{
				name = "";
				status = 0;
				external_ref = "";
				created = DateTime.MinValue;
				external_ref = "";
			}

			/// <summary>
			/// Constructor for fetching the Workflow details from Workforce by 
			/// external reference.
			/// </summary>
			/// <param name="extref">The external reference to find the Workflow by.</param>
			public Workflow(string extref)
			{
				// If no workflow has this external reference, the object is left with id 0, status
				// 0 and an empty external reference. Name stays null, so Validate will then throw.
				// Every other failure is rethrown.
				try
				{
					string res = CalneVik.getWorkflow(extref);
					assignJSON(res);
				}
				catch (CalneVik.RallatiaObjectNotFoundException)
				{
					external_ref = "";
					status = 0;
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			/// <summary>
			/// Constructor for fetching the Workforce details from Workforce by 
			/// workflow ID.
			/// </summary>
			/// <param name="workflowID">The Workforce ID of the Workflow</param>
			public Workflow(int workflowID)
			{
				// The fetch sits outside the try block, so fetch errors, including not-found,
				// propagate straight to the caller.
				string res = CalneVik.getWorkflow(workflowID);
				try { assignJSON(res); }
				catch (Exception e) { throw e; }
			}

			/// <summary>
			/// Constructor that takes a JSON object as input, and assigns the 
			/// details of the jSON object to this Workflow object.
			/// </summary>
			/// <param name="values">The JSON object containing the details of the Workflow</param>
			public Workflow(JObject values)
			{
				try { assignJSON(values); }
				catch (Exception e) { throw e; }
			}

			private void assignJSON(string JSON)
			{
				JObject values = JObject.Parse(JSON);
				assignJSON(values);
			}

			private void assignJSON(JObject values)
			{
				// Every field is read from inside a "Workflow" wrapper. A bare workflow object
				// without the wrapper will not populate these fields.
				id = getJSONObjectInt(values, "Workflow", "id");
				external_ref = getJSONObjectString(values, "Workflow", "external_ref");
				name = getJSONObjectString(values, "Workflow", "name");
				status = getJSONObjectInt(values, "Workflow", "status");
				created = getJSONObjectDateTime(values, "Workflow", "created");
			}

			/// <summary>
			/// Get a JSON string representation of the object
			/// </summary>
			/// <returns>A JSON string representation of the Workflow</returns>
			public string asJSON()
			{
				JObject w = new JObject(
						new JProperty("id", this.id),
						new JProperty("external_ref", this.external_ref),
						new JProperty("name", this.name),
						new JProperty("status", this.status),
						new JProperty("created", this.created == DateTime.MinValue ? null : created.ToString("yyyy-MM-dd HH:mm:ss")));

				return new JObject(new JProperty("Workflow", w)).ToString();
			}

			/// <summary>
			/// Validate the object's properties to ensure they appear valid, and
			/// that the Save() method should succeed with the data entered.
			/// </summary>
			/// <returns>True when valid, throws a ValidationFailureException if not.</returns>
			public bool Validate()
			{
				// The only rule checked here is that name is neither null nor empty. A name made
				// of whitespace passes.
				string errors = "";
				if (name == string.Empty || name == null) errors = "Name cannot be blank";
				if (errors != "") throw new ValidationFailureException(errors);
				return true;
			}

			public int Save()
			{
				// With id 0 the path ends in "/workflow/0". The new id is then taken from the
				// response.
				string url = CalneVik.getAPIPath() + "/workflow/" + this.id.ToString();
				string results = CalneVik.PostRequest(url, this.asJSON());
				try
				{
					JObject r = JObject.Parse(results);
					if (r["Success"] != null)
					{
						// The id is assigned only when the object had none, so saving an existing
						// workflow never changes its id. Convert.ToInt32 of a missing "id" gives
						// 0.
						if (id == 0) id = Convert.ToInt32((string)r["id"]);
					}
					// "Error" is checked even after "Success", so a response that carries both
					// keys still throws.
					if (r["Error"] != null)
					{
						throw new CalneVik.ValidationFailureException(validationMessage(r));
					}
				}
				catch (Exception e)
				{
					throw e;
				}

				return id;
			}

			/// <summary>
			/// Fetch the Work Sections that are attached to this Workflow.
			/// </summary>
			/// <returns>A list of WorkSections, empty if none are attached</returns>
			public List<WorkSection> GetSections()
			{
				List<WorkSection> toReturn = new List<WorkSection>();

				string res = CalneVik.getWorkflowSections(id);
				JObject values = JObject.Parse(res);
				// The sections arrive as a bare array under "WorkSection".
				JArray wss = (JArray)values["WorkSection"];
				for (int i = 0; i < wss.Count; i++)
				{
					JObject o = (JObject)wss[i];
					// Each element is rewrapped under "WorkSection" because WorkSection.assignJSON
					// reads its fields from inside that key.
					JObject wrapped = new JObject(new JProperty("WorkSection", o));
					WorkSection ws = new WorkSection(wrapped);
					toReturn.Add(ws);
				}
				return toReturn;
			}

			/// <summary>
			/// Add a new Work Section to this Workflow
			/// </summary>
			/// <param name="newWorkSection">The new Work Section, created with
			/// the new WorkSection() constructor and assignments made to its fields</param>
			/// <returns>The ID of the newly created WorkSection, or 0 if the call failed.</returns>
			public int AddWorkSection(WorkSection newWorkSection)
			{
				string url = CalneVik.getAPIPath()
						+ "/workflow/" + this.id.ToString()
						+ "/sections";
				string results = CalneVik.PostRequest(url, newWorkSection.asJSON());
				try
				{
					JObject r = JObject.Parse(results);
					if (r["Success"] != null)
					{
						// The id is overwritten on the passed-in section, so the caller's object
						// reflects the server id after the call. If "Success" is absent, the id
						// keeps its previous value, which is 0 for a new section.
						newWorkSection.id = Convert.ToInt32((string)r["id"]);
					}
					if (r["Error"] != null)
					{
						throw new CalneVik.ValidationFailureException(validationMessage(r));
					}
				}
				catch (Exception e)
				{
					throw e;
				}
				// This returns the section's id as it is after the call. Despite the documented "0
				// if the call failed", a failed post on a section that already had an id returns
				// that id.
				return newWorkSection.id;
			}
		};
		#endregion

		#region WorkSection
		//--------------------------------------------------------------
		// MiroVio.WorkSection
		/// <summary>
		/// MiroVio.WorkSection
		/// </summary>
		public class WorkSection
		{
			/// <summary>
			/// A static class containing constants for the types of jobs that can
			/// be used on the Workforce server.
			/// </summary>
			public static class Types
			{
				/// <summary>
				/// Captures questions asked to a Field Operator for the purpose of 
				/// information gathering
				/// </summary>
				public static string Questions = "questions";

				/// <summary>
				/// Captures equipment lists and record counts before and after the Job
				/// is executed against a site.
				/// </summary>
				public static string JobEquipment = "job-equipment";

				/// <summary>
				/// Captures the actions the Field Operator has taken against this Job
				/// </summary>
				public static string JobTasks = "job-tasks";

				/// <summary>
				/// The personnel who attended this Job
				/// </summary>
				public static string JobPersonnel = "job-personnel";

				/// <summary>
				/// Returns details of this Job to make sure the details held by Workforce
				/// are accurate.
				/// </summary>
				public static string JobDetail = "job-detail";

				/// <summary>
				/// The section containing the Job's map
				/// </summary>
				public static string JobMap = "job-map";

				/// <summary>
				/// Captures cameraphone data from the Field Operator
				/// </summary>
				public static string Photos = "photos";

				/// <summary>
				/// Captures the parts consumed and removed against this Job
				/// </summary>
				public static string PartsUsed = "job-parts-used";

				/// <summary>
				/// Captures the parts to fit up as a result of analysis of a site by the
				/// Field Operator
				/// </summary>
				public static string PartsToFit = "job-parts-to-fit";

				/// <summary>
				/// Any supporting documents the Field Operator can refer back to
				/// </summary>
				public static string SupportingDocuments = "supporting-docs";

				/// <summary>
				/// A list of additional form (Work Section) names of this Job, and an option to activate
				/// them.   
				/// </summary>
				public static string AdditionalFormsList = "job-additional-forms-list";

				/// <summary>
				/// A work section detailing the site's previous jobs
				/// </summary>
				public static string SiteHistory = "site-history";

				/// <summary>
				/// A section detailing equipment on the site
				/// </summary>
				public static string SiteEquipment = "site-equipment";
				/// <summary>
				/// Shows the time the job was scheduled to the personnel and the time they did complete the job.
				/// </summary>
				public static string JobTimeReview = "job-time-review";
			}

			/// <summary>
			/// The ID of this Work Section in the MiroVio server.
			/// </summary>
			public int id { get; set; }
			/// <summary>
			/// The Name of this Work Section, which appears in headers on the 
			/// Field Operator's device
			/// </summary>
			public string name { get; set; }
			/// <summary>
			/// The type of work secion, one of the Types.* strings
			/// </summary>
			public string type { get; set; }
			/// <summary>
			/// These private settings are only loaded from server JSON and sent back by asJSON.
			/// Callers cannot change them, so they round-trip whatever the server holds.
			/// </summary>
			private bool must_complete_to_continue { get; set; }
			/// <summary>
			/// True if the Field Operator must complete this Work Section in order to 
			/// be able to finish the Job and return to the Depot
			/// </summary>
			public bool must_complete_to_finish { get; set; }
			private int position { get; set; }
			private bool locked { get; set; }
			private bool visible { get; set; }
			private bool visible_locked { get; set; }
			/// <summary>
			/// The creation date of this Work Section on the MiroVio server
			/// </summary>
			public DateTime created { get; private set; }
			/// <summary>
			/// The external reference that an API client wants to attach to this Work Section
			/// </summary>
			public string external_ref { get; set; }

			/// <summary>
			/// Creation a new, empty Work Section to be filled by AddWorkSection(). You
			/// must call Save() to store this Work Section on the server.
			/// </summary>
			public WorkSection()
			{
				name = "";
				type = "";
				must_complete_to_continue = false;
				must_complete_to_finish = false;
				position = 0;
				locked = false;
				// New sections start visible, and every other flag starts false.
				visible = true;
				visible_locked = false;
				created = DateTime.MinValue;
				external_ref = "";
			}

			/// <summary>
			/// Fetches the details of the Work Section from Workforce, using its
			/// external reference.
			/// </summary>
			/// <param name="extref">The external reference against the Work Section to fetch</param>
			public WorkSection(string extref)
			{
				try
				{
					string res = CalneVik.getWorkSection(extref);
					assignJSON(res);
				}
				catch (CalneVik.RallatiaObjectNotFoundException)
				{
					// When the section is not found, the fields are reset to the same defaults as
					// a new section, and id stays 0, so a later Save creates a new section.
					name = "";
					type = "";
					must_complete_to_continue = false;
					must_complete_to_finish = false;
					position = 0;
					locked = false;
					visible = true;
					visible_locked = false;
					created = DateTime.MinValue;
					external_ref = "";
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			/// <summary>
			/// Fetches the details of the Work Section from Workforce, using its
			/// ID as given by Workforce.
			/// </summary>
			/// <param name="workSectionID">The ID given by Workforce.  Cannot be zero.</param>
			public WorkSection(int workSectionID)
			{
				// This fetch is outside the try block, so a not-found raised by the fetch itself
				// reaches the caller. The catch below only covers not-found raised while the JSON
				// is being assigned.
				string res = CalneVik.getWorkSection(workSectionID);
				try { assignJSON(res); }
				catch (CalneVik.RallatiaObjectNotFoundException)
				{
					name = "";
					type = "";
					must_complete_to_continue = false;
					must_complete_to_finish = false;
					position = 0;
					locked = false;
					visible = true;
					visible_locked = false;
					created = DateTime.MinValue;
					external_ref = "";
				}
				catch (Exception e)
				{ throw e; }
			}

			/// <summary>
			/// Creates a Work Section using a JSON object that contains the details
			/// of a Work Section.  The created object will have all the fields from the JSON
			/// object except the creation date, which will be sent to the Workforce server
			/// when Save() is called.
			/// </summary>
			/// <param name="values">The JSON object containing the details of the Work Section</param>
			public WorkSection(JObject values)
			{
				try { assignJSON(values); }
				catch (Exception e) { throw e; }
			}

			private void assignJSON(string JSON)
			{
				JObject values = JObject.Parse(JSON);
				assignJSON(values);
			}
			private void assignJSON(JObject values)
			{
				// The fields are read from inside a "WorkSection" wrapper, which is why
				// GetSections wraps each array element.
				this.id = getJSONObjectInt(values, "WorkSection", "id");
				this.position = getJSONObjectInt(values, "WorkSection", "position");
				this.external_ref = getJSONObjectString(values, "WorkSection", "external_ref");
				this.name = getJSONObjectString(values, "WorkSection", "name");
				this.type = getJSONObjectString(values, "WorkSection", "type");
				this.must_complete_to_continue = getJSONObjectBool(values, "WorkSection", "must_complete_to_continue");
				this.must_complete_to_finish = getJSONObjectBool(values, "WorkSection", "must_complete_to_finish");
				this.locked = getJSONObjectBool(values, "WorkSection", "locked");
				this.visible = getJSONObjectBool(values, "WorkSection", "visible");
				this.visible_locked = getJSONObjectBool(values, "WorkSection", "visible_locked");
				this.created = getJSONObjectDateTime(values, "WorkSection", "created");
			}

			/// <summary>
			/// Get a JSON string representation of the object
			/// </summary>
			/// <returns>A JSON string representation of the Work Section</returns>
			public string asJSON()
			{
				JObject wo = new JObject(
						new JProperty("id", this.id),
						new JProperty("name", this.name),
						new JProperty("type", this.type),
						new JProperty("external_ref", this.external_ref),
						new JProperty("position", this.position),
						new JProperty("must_complete_to_continue", this.must_complete_to_continue ? 1 : 0),
						new JProperty("must_complete_to_finish", this.must_complete_to_finish ? 1 : 0),
						new JProperty("locked", this.locked ? 1 : 0),
						new JProperty("visible", this.visible ? 1 : 0),
						new JProperty("visible_locked", this.visible_locked ? 1 : 0),
						new JProperty("created", this.created == DateTime.MinValue ? null : created.ToString("yyyy-MM-dd HH:mm:ss")));

				return new JObject(new JProperty("WorkSection", wo)).ToString();
			}

			/// <summary>
			/// Validate the fields of this Work Section to ensure that Save() should
			/// succeed.
			/// </summary>
			/// <returns>True if valid, throws a ValidationFailureException exception if not</returns>
			public bool Validate()
			{
				string errors = "";
				if (name == string.Empty || name == null) errors = "Name cannot be blank";
				if (errors != "") throw new ValidationFailureException(errors);
				return true;
			}

			/// <summary>
			/// Delete this Work Section from the Workflow on Workforce
			/// </summary>
			/// <returns>True if successful.</returns>
			public bool Delete()
			{
				string url = CalneVik.getAPIPath() + "/worksection/" + this.id.ToString();

				// The delete request carries an empty body. The section is identified only by the
				// id in the path.
				string results = CalneVik.DeleteRequest(url, "");
				try
				{
					JObject r = JObject.Parse(results);
					// An "Error" reply or a parse failure makes this method return false; any
					// other reply, even one without a "Success" key, counts as success.
					if (r["Error"] != null) return false;
					if (r["Success"] != null)
					{
						if (id == 0) id = Convert.ToInt32((string)r["id"]);
					}
				}
				catch (Exception)
				{
					return false;
				}

				return true;
			}

			/// <summary>
			/// Save this Work Section to the Workflow on Workforce
			/// </summary>
			/// <returns>The ID of the newly created Work Section</returns>
			public int Save()
			{
				string url;
				// An id of 0 posts to the collection path to create a new section. Any other id
				// posts to that section's own path to update it.
				if (this.id == 0)
				{
					url = CalneVik.getAPIPath() + "/worksections";
				}
				else
				{
					url = CalneVik.getAPIPath() + "/worksection/" + this.id.ToString();
				}
				string results = CalneVik.PostRequest(url, this.asJSON());
				try
				{
					JObject r = JObject.Parse(results);
					if (r["Success"] != null)
					{
						// The returned id is adopted only on creation, so updates keep the
						// existing id.
						if (this.id == 0) this.id = Convert.ToInt32((string)r["id"]);
					}
					if (r["Error"] != null)
					{
						throw new CalneVik.ValidationFailureException(validationMessage(r));
					}
				}
				catch (Exception e)
				{
					throw e;
				}
				return id;
			}

			/// <summary>
			/// Get the list of Report Questions attached to this Work Section
			/// </summary>
			/// <returns>The list of ReportQuestions, empty if none are attached</returns>
			public List<ReportQuestion> GetReportQuestions()
			{
				List<ReportQuestion> toReturn = new List<ReportQuestion>();

				string res = CalneVik.getWorkSectionQuestions(id);
				JObject values = JObject.Parse(res);
				// The questions arrive as a bare array under "ReportQuestion", and each one is
				// wrapped under that key again before construction.
				JArray questions = (JArray)values["ReportQuestion"];
				for (int i = 0; i < questions.Count; i++)
				{
					JObject o = (JObject)questions[i];
					JObject wrapped = new JObject(new JProperty("ReportQuestion", o));
					ReportQuestion question = new ReportQuestion(wrapped);
					toReturn.Add(question);
				}
				return toReturn;
			}

			/// <summary>
			/// Add a new Report Question to this Work Section
			/// </summary>
			/// <param name="newReportQuestion">The new Report Question, created with
			/// the new ReportQuestion() constructor and assignments made to its fields</param>
			/// <returns>The ID of the newly created ReportQuestion, or 0 if the call failed.</returns>
			public int AddReportQuestion(ReportQuestion newReportQuestion)
			{
				string url = CalneVik.getAPIPath()
						+ "/worksection/" + this.id.ToString()
						+ "/questions";
				string results = CalneVik.PostRequest(url, newReportQuestion.asJSON());
				try
				{
					JObject r = JObject.Parse(results);
					if (r["Success"] != null)
					{
						// As with AddWorkSection, the id is written back onto the caller's
						// question object, and "Error" is checked after "Success".
						newReportQuestion.id = Convert.ToInt32((string)r["id"]);
					}
					if (r["Error"] != null)
					{
						throw new CalneVik.ValidationFailureException(validationMessage(r));
					}
				}
				catch (Exception e)
				{
					throw e;
				}
				return newReportQuestion.id;
			}
		};
		//--------------------------------------------------------------
		#endregion

		#region FieldTypes
		//--------------------------------------------------------------
		// MiroVio.FieldTypes
		/// <summary>
		/// Enumeration of Form Field Types that a MiroVio client can use to create
		/// new Report Questions
		/// </summary>
		public static class FieldTypes
		{
			/// <summary>
			/// Presents a yes/no answer field
			/// </summary>
			public static string YesNo = "yesno";

			/// <summary>
			/// Presents a not applicable/yes/no answer field
			/// </summary>
			public static string YesNoNA = "nayesno";

			/// <summary>
			/// Presents a yes/no answer field and a trigger-activated reasons
			/// field if the response is 'no'
			/// </summary>
			public static string YesNoReason = "ynreason";

			/// <summary>
			/// Presents a no/yes answer field and a trigger-activated reasons
			/// field if the response is 'no'
			/// </summary>
			public static string NoYesReason = "nyreason";

			/// <summary>
			/// Presents a not applicable/yes/no answer field and a trigger-activated 
			/// reasons field if the response is 'no'
			/// </summary>
			public static string NAYesNoReason = "nayesnoreason";

			/// <summary>
			/// Presents a not applicable/no/yes answer field and a trigger-activated 
			/// reasons field if the response is 'no'
			/// </summary>
			public static string NANoYesReason = "nanoyesreason";

			/// <summary>
			/// Presents a yes/no/na answer field and a trigger-activated 
			/// reasons field if the response is 'no'
			/// </summary>
			public static string YesNoNAReason = "yesnonareason";

			/// <summary>
			/// Presents a list of items to choose from, with a yes/no answer field
			/// </summary>
			public static string YesNoDropdown = "yndropdown";

			/// <summary>
			/// Presents a yes/no check box
			/// </summary>
			public static string YesNoCheckbox = "yncheckbox";

			/// <summary>
			/// Presents a selection of items to choose from as a set of radio buttons
			/// </summary>
			public static string RadioSet = "radioset";

			/// <summary>
			/// Presents a yes/no answer field and a trigger-activated field
			/// involving whether additional work is required
			/// </summary>
			public static string YesNoFurtherActionRequired = "yesnofurtheraction";

			/// <summary>
			/// Presents a no/yes answer field and a trigger-activated field
			/// involving whether additional work is required
			/// </summary>
			public static string NoYesFurtherActionRequired = "noyesfurtheraction";

			/// <summary>
			/// Presents a no/yes answer field and a trigger-activated field
			/// involving whether additional work is required
			/// </summary>
			public static string NoYesFurtherActionRequiredReason = "noyesfurtheractionreason";

			/// <summary>
			/// Presents a yes/no/na answer field and a trigger-activated field
			/// involving whether additional work is required
			/// </summary>
			public static string YesNoFurtherActionRequiredReason = "yesnofurtheractionreason";

			/// <summary>
			/// Presents a date input field (dd/mm/yyyy)
			/// </summary>
			public static string Date = "date";

			/// <summary>
			/// Presents a time input field (hh:mm)
			/// </summary>
			public static string Time = "time";

			/// <summary>
			/// Presents a Date and time input field (dd/mm/yyyy hh:mm)
			/// </summary>
			public static string DateTime = "datetime";

			/// <summary>
			/// Presents a date input field (dd/mm/yyyy) with a not applicable option
			/// that removes the field
			/// </summary>
			public static string DateNA = "datena";

			/// <summary>
			/// Presents a time input field (hh:mm) with a not applicable option
			/// that removes the field
			/// </summary>
			public static string TimeNA = "timena";

			/// <summary>
			/// Presents a Date and time input field (dd/mm/yyyy hh:mm) with a not 
			/// applicable option that removes the field
			/// </summary>
			public static string DateTimeNA = "datetimena";

			/// <summary>
			/// Presents a yes/no checkbox
			/// </summary>
			public static string Checkbox = "checkbox";

			/// <summary>
			/// Presents a yes/no checkbox, and a trigger-activated addresses
			/// drop down list.
			/// Requires a "question-type-id" to be sent as part of the addition:
			/// 0 for the entire address, 1 for suburb only.
			/// </summary>
			public static string YesCheckbox = "yescheckbox";

			/// <summary>
			/// Presents a text display of a label
			/// </summary>
			public static string Label = "label";

			/// <summary>
			/// Presents a header 
			/// </summary>
			public static string SectionHeader = "sectionheader";

			/// <summary>
			/// Presents a section of boxes containing address find/select items
			/// Requires a "question-type-id" to be sent as part of the addition:
			/// 0 for the full address, 1 for suburb only.
			/// </summary>
			public static string Address = "address";

			/// <summary>
			/// Presents a text input box
			/// </summary>
			public static string Textbox = "textbox";

			/// <summary>
			/// Presents a multiple-lines text input box
			/// </summary>
			public static string MultiLineTextbox = "textarea";

			/// <summary>
			/// Presents a numeric input box
			/// </summary>
			public static string NumericTextbox = "numerictextbox";

			/// <summary>
			/// Presents a quantity selector, with a + and - for quantities
			/// </summary>
			public static string Quantity = "quantity";

			/// <summary>
			/// Presents a quantity selector with + and -, but is tied to the
			/// Returned data for a Stock Movement
			/// </summary>
			public static string AddRemoveQuantity = "addremove";

				/// <summary>
			/// Presents a photo button that allows the device to take pictures
			/// with the onboard camera
			/// </summary>
			public static string Photo = "photo";
			/// <summary>
			/// Presents a button that launches a sketcher
			/// </summary>
			public static string Sketch = "sketch";
			/// <summary>
			/// Presents a button that launches a signature input for the field operator
			/// to sign a job
			/// </summary>
			public static string Signature = "signature";

			/// <summary>
			/// Presents a way of selecting an item from a drop-down menu
			/// Requires a "question-type-id" to be sent as part of the addition:
			/// 0 for the full address, 1 for suburb only.
			/// </summary>
			public static string Dropdown = "dropdown";

			/// <summary>
			/// Presents a dropdown box containing known hazards for the site.
			/// </summary>
			public static string SiteHazard = "site_hazard";

			/// <summary>
			/// Presents a numeric input box with additional fields for distributor
			/// selection
			/// </summary>
			public static string GasCouncilNumber = "gascouncilnumber";

			/// <summary>
			/// Presents a button with which to start the gas analyser calibration
			/// process
			/// </summary>
			public static string GasAnalyserButton = "gas_analyser_button";

			/// <summary>
			/// Presents a drop-down menu of equipment picked by type
			/// Requires a "question-type-id" to be sent as part of the addition.
			/// </summary>
			public static string EquipmentPicker = "equipment_picker";

			/// <summary>
			/// Presents a pass/fail CheckBox
			/// </summary>
			public static string PassFail = "passfail";

			/// <summary>
			/// Presents a pass/fail/NA checkbox
			/// </summary>
			public static string PassFailNA = "pfn";

			/// <summary>
			/// Present a label with job detail, refreshed from the database
			/// when in online mode and stored in the job at download time
			/// when in offline mode
			/// </summary>
			public static string JobDetail = "jobdetail";

			/// <summary>
			/// A label which changes text dynamically when triggered.
			/// This is a read-only object type.
			/// </summary>
			private static string DynamicLabel = "dynamiclabel";
		};
		#endregion

		#region ReportQuestion
		//--------------------------------------------------------------
		// MiroVio.ReportQuestion
		/// <summary>
		/// A report question as created within the admin portal.
		/// </summary>
		public partial class ReportQuestion
		{
			/// <summary>
			/// The ID of the ReportQuestion on Workforce.  Using 0 as id is undefined,
			/// but appears to update the most recently added Report Question???
			/// </summary>
			public int id { get; set; }

			/// <summary>
			/// For developer reference - an internal API idea of the question type.
			/// </summary>
			public string field_name { get; set; }

			/// <summary>
			/// The field type to display, on of the FieldType.* values.
			/// </summary>
			public string field_type { get; set; }

			/// <summary>
			/// The pre-filled answer to this question, if any.  Set to empty strings
			/// if no answers required.
			/// </summary>
			public string default_value { get; set; }

			/// <summary>
			/// An internal status code for the question.  Do not use.
			/// </summary>
			public int status { get; set; }

			/// <summary>
			/// True if this question is to be required.
			/// </summary>
			public bool required { get; set; }

			/// <summary>
			/// True if this question is read-only. Ignored when " or readonly=1" is not set in the link.
			/// </summary>
			public bool read_only { get; set; }

			/// <summary>
			/// True if the user is not allowed to change the value of this question.
			/// </summary>
			public bool locked { get; set; }

			/// <summary>
			/// True if this question is mandatory when the job is part of a job history
			/// </summary>
			public bool in_job_history { get; set; }

			/// <summary>
			/// If TRUE, questions of the same type, name and rank will remember the previous answer
			/// </summary>
			public bool remember_answer { get; set; }

			/// <summary>
			/// If TRUE, text box questions are replaced by multiple lined text boxes.  This attribute is only supported
			/// on text boxes, do not use it for anything else.
			/// </summary>
			public bool multiple_lines { get; set; }
			/// <summary>
			/// Allows editing of the already-completed question when requested by work section sign-off.  Default FALSE,
			/// set to TRUE to permit this.
			/// </summary>
			public bool signoff_modify { get; set; }
			/// <summary>
			/// The KTypeQuestion for this question within Workforce.  
			/// "For legacy reasons, question-type-id=0 means the full address, 
			/// 1 means only the suburb. This will get fixed as part of the 
			/// remote forms officialised work."
			/// </summary>
			public int question_type_id { get; set; }

			/// <summary>
			/// The order in which to present the question to the user
			/// </summary>
			public int order { get; set; }

			/// <summary>
			/// True if this question is to contain an API-specific value
			/// </summary>
			public bool extended_info { get; set; }

			/// <summary>
			/// An external reference to attach to this Work Section
			/// </summary>
			public string external_ref { get; set; }

			/// <summary>
			/// A list of options associated with this question
			/// </summary>
			public List<string> options { get; set; }

			/// <summary>
			/// A list of long texts associated with this question
			/// </summary>
			public List<string> longtexts { get; set; }

			/// <summary>
			/// A list of codes associated with this question
			/// </summary>
			public List<string> codes { get; set; }

			/// <summary>
			/// A list of reasons associated with this question
			/// </summary>
			public List<string> reasons { get; set; }
		}
		#endregion
		#endregion
	}
}
