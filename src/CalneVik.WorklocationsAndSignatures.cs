/*
 * These classes load, edit, save and delete records through a remote API, and render stored
 * signature strokes into an image. Each record class takes JSON from a fetch helper or from a
 * caller-supplied JObject. It reads and writes every field under one wrapper key named after the
 * class. Save chooses a create or an update path from whether id is still 0, and Delete sends a
 * request for the current id. SignatureControl parses a stroke string, fits and centres the
 * strokes in a fixed-size white bitmap, and exposes the result as base64 JPEG, while the status
 * constants and enum give names to plain integer codes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiroVio
{
    public partial class CalneVik
    {
        /* Class -----------------------------------------------------
         * Purpose: Defines a workbook code to be loaded
         * -------------------------------------------------------------*/
        public partial class WorkbookCode
        /// WorkbookCode 
        /// Workbooks can have many Workbook codes assigned to them. These are the individual 
        /// work packages that are available to be attached to labour tasks. 
        {
            /// <summary>
            /// Fetches the record by numeric id and fills every field from the returned JSON. If a
            /// RallatiaObjectNotFoundException is raised inside the try, the object is reset to
            /// empty defaults instead of failing; any other exception reaches the caller.
            /// </summary>
            public WorkbookCode(Int32 WorkbookCodeID)
            {
                try
                {
                    string json = getWorkbookcode(WorkbookCodeID);
                    assignJSON(json);

                }
                catch (RallatiaObjectNotFoundException)
                {
                    // With id reset to 0, a later Save posts to the collection path and creates a
                    // new record rather than updating one.
                    id = 0;
                    workbook_id = 0;
                    code = "";
                    description = "";
                    additional_description = "";
                    uom = "";
                    visible_website_only = false;
                    status = 0;
                    external_ref = "";
                }
            }
            /// <summary>
            /// Same flow as the id constructor, but the lookup is by external reference. On
            /// not-found, this.external_ref is needed because the parameter shadows the field of
            /// the same name.
            /// </summary>
            public WorkbookCode(string external_ref)
            {
                try
                {
                    string json = getWorkbookcode(external_ref);
                    assignJSON(json);

                }
                catch (RallatiaObjectNotFoundException)
                {
                    id = 0;
                    workbook_id = 0;
                    code = "";
                    description = "";
                    additional_description = "";
                    uom = "";
                    visible_website_only = false;
                    status = 0;
                    this.external_ref = "";
                }
            }
            /// <summary>
            /// Builds the object straight from an already parsed JObject, with no fetch. Any
            /// exception from the field reads is rethrown to the caller.
            /// </summary>
            public WorkbookCode(JObject values)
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
            /// Parses the raw JSON text and hands it to the JObject overload, so text that is not
            /// valid JSON throws here before any field is set.
            /// </summary>
            private void assignJSON(String JSON)
            {
                JObject values = JObject.Parse(JSON);
                assignJSON(values);
            }
            /// <summary>
            /// Each field is read from the nested object under the "WorkbookCode" key, the same
            /// wrapper that asJSON writes, so the output of asJSON can be fed back in.
            /// </summary>
            private void assignJSON(JObject values)
            {
                id = CalneVik.getJSONObjectInt(values, "WorkbookCode", "id");
                workbook_id = CalneVik.getJSONObjectInt(values, "WorkbookCode", "workbook_id");
                code = CalneVik.getJSONObjectString(values, "WorkbookCode", "code");
                description = CalneVik.getJSONObjectString(values, "WorkbookCode", "description");
                additional_description = CalneVik.getJSONObjectString(values, "WorkbookCode", "additional_description");
                uom = CalneVik.getJSONObjectString(values, "WorkbookCode", "uom");
                visible_website_only = CalneVik.getJSONObjectBool(values, "WorkbookCode", "visible_website_only");
                status = CalneVik.getJSONObjectInt(values, "WorkbookCode", "status");
                external_ref = CalneVik.getJSONObjectString(values, "WorkbookCode", "external_ref");
            }
            public string asJSON()
            {
                // visible_website_only goes out as the integer 1 or 0, not as a JSON boolean. All
                // other fields are written under the same names that assignJSON reads.
                JObject jo = new JObject(new JProperty("WorkbookCode",
                                            new JObject(new JProperty("id", id),
                                                        new JProperty("workbook_id", workbook_id),
                                                        new JProperty("code", code),
                                                        new JProperty("description", description),
                                                        new JProperty("additional_description", additional_description),
                                                        new JProperty("uom", uom),
                                                        new JProperty("visible_website_only", (visible_website_only ? 1 : 0)),
                                                        new JProperty("status", status),
                                                        new JProperty("external_ref", external_ref)
                    )));
                return jo.ToString();
            }
            /// <summary>
            /// Both checks run, and each overwrites err, so when code and description are both
            /// blank only the description message is thrown. Save in this class does not call
            /// Validate.
            /// </summary>
            public bool Validate()
            {
                string err = "";
                if (code == string.Empty || code == null)
                    err = "Code cannot be blank";
                if (description == string.Empty || description == null)
                    err = "Description cannot be blank";

                // Fails by throwing ValidationFailureException rather than returning false, so the
                // true return only ever signals success.
                if (err != "") throw new ValidationFailureException(err);

                return true;
            }
            public Boolean Delete()
            {
                // The delete targets whatever id holds. With id 0 the path ends in "/0".
                String apiPath = CalneVik.getAPIPath() + @"/WorkbookCode/" + id.ToString();

                // The request itself sits outside the try, so transport failures propagate. An
                // unparsable reply or an Error reply gives false.
                string json = DeleteRequest(apiPath, "");

                try
                {
                    JObject values = JObject.Parse(json);

                    // A parsed reply with neither Success nor Error still returns true. An Error,
                    // or a parse or conversion failure, yields false.
                    if (values["Error"] != null) return false;
                    if (values["Success"] != null)
                    {
                        if (id == 0)
                            id = Convert.ToInt32((String)values["id"]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            public int Save()
            {

                // id decides create or update. For example, id 0 posts to "/WorkbookCodes", and id
                // 42 posts to "/WorkbookCode/42".
                String apiPath = CalneVik.getAPIPath() + (id == 0 ? @"/WorkbookCodes" : @"/WorkbookCode/" + id.ToString());

                // The request sits outside the try, so a transport failure reaches the caller
                // directly, while parse and reply errors are handled below.
                string json = PostRequest(apiPath, asJSON());

                try
                {
                    JObject values = JObject.Parse(json);

                    // On a create, the new id is read from the reply's "id" token as a string. If
                    // that token is absent, Convert.ToInt32 of null gives 0, so id stays 0.
                    if (values["Success"] != null)
                    {
                        if (id == 0)
                            id = Convert.ToInt32((String)values["id"]);
                    }
                    // Error is checked after Success, so a reply carrying both can set id and
                    // still throw with the message built by validationMessage.
                    if (values["Error"] != null)
                    {
                        throw new ValidationFailureException(CalneVik.validationMessage(values));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                // Returns the id after the call. For example, a create answered with
                // {"Success":1,"id":"57"} returns 57.
                return id;
            }
        }
        /* Class -----------------------------------------------------
         * Purpose: Defines a workbook code value assigned to a labour task
         * -------------------------------------------------------------*/
        public class WorkbookCodeValue
        /// WorkbookCodeValue 
        /// Used mainly for Job schedules, this is how assignments of work are tracked.
        /// Spin up a Job schedule, then add a list of these to each labour task.
        {
            /// <summary>
            /// All four members are plain settable properties. quantity is a Decimal, so fractional
            /// amounts keep their exact decimal value.
            /// </summary>
            public Int32 workbook_code_id { get; set; }
            public Int32 worklocation_id { get; set; }
            public Int32 job_task_id { get; set; }
            public Decimal quantity { get; set; }

        }

        /// Worklocation 
        public class Worklocation
        /// Worklocations are groupings of work areas (e.g. a section of a platform) that are unique to a location (e.g. a station).
        /// Worklocations then have the Worklocation Contractors attached to them - these are the people that are available to do the
        /// work in the area.
        /// As part of the Work Booking Process, a Worklocations can be assigned to a labour task.
        {
            /// <summary>
            /// The properties mirror the fields under the "Worklocation" JSON wrapper that
            /// assignJSON reads and asJSON writes.
            /// </summary>
            public Int32 id { get; set; }
            public string code { get; set; }
            public string description { get; set; }
            public Int32 status { get; set; }
            public string external_ref { get; set; }


            /// <summary>
            /// A blank object with id 0. Saving it creates a new record through the collection
            /// path.
            /// </summary>
            public Worklocation()
            {
                id = 0;
                code = "";
                description = "";
                status = 0;
                external_ref = "";
            }
            public Worklocation(Int32 WorklocationID)
            {
                // The fetch runs before the try, so the catch only turns a not-found raised while
                // assigning fields into defaults. An exception thrown by getWorklocation itself
                // reaches the caller.
                string json = getWorklocation(WorklocationID);
                try
                {
                    assignJSON(json);

                }
                catch (RallatiaObjectNotFoundException)
                {
                    id = 0;
                    code = "";
                    description = "";
                    status = 0;
                    external_ref = "";
                }
            }
            public Worklocation(JObject values)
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
            private void assignJSON(String JSON)
            {
                JObject values = JObject.Parse(JSON);
                assignJSON(values);
            }
            private void assignJSON(JObject values)
            {
                // Reads every field from the object under the "Worklocation" key, the same shape
                // that asJSON produces.
                id = CalneVik.getJSONObjectInt(values, "Worklocation", "id");
                code = CalneVik.getJSONObjectString(values, "Worklocation", "code");
                description = CalneVik.getJSONObjectString(values, "Worklocation", "description");
                status = CalneVik.getJSONObjectInt(values, "Worklocation", "status");
                external_ref = CalneVik.getJSONObjectString(values, "Worklocation", "external_ref");
            }
            public string asJSON()
            {
                // Writes the same five fields back under the "Worklocation" wrapper, so the string
                // can be parsed again by assignJSON.
                JObject jo = new JObject(new JProperty("Worklocation",
                                            new JObject(new JProperty("id", id),
                                                        new JProperty("code", code),
                                                        new JProperty("description", description),
                                                        new JProperty("status", status),
                                                        new JProperty("external_ref", external_ref)
                    )));
                return jo.ToString();
            }
            /// <summary>
            /// As in WorkbookCode, a blank description replaces a blank-code message, so only one
            /// message is thrown.
            /// </summary>
            public bool Validate()
            {
                string err = "";
                if (code == string.Empty || code == null)
                    err = "Code cannot be blank";
                if (description == string.Empty || description == null)
                    err = "Description cannot be blank";

                if (err != "") throw new ValidationFailureException(err);

                return true;
            }
            public Boolean Delete()
            {
                // Deletes by current id. Transport errors propagate, while an Error reply or an
                // unparsable reply gives false.
                String apiPath = CalneVik.getAPIPath() + @"/Worklocation/" + id.ToString();

                string json = DeleteRequest(apiPath, "");

                try
                {
                    JObject values = JObject.Parse(json);

                    if (values["Error"] != null) return false;
                    if (values["Success"] != null)
                    {
                        if (id == 0)
                            id = Convert.ToInt32((String)values["id"]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            public int Save()
            {

                // id 0 posts to "/Worklocations" to create a record; any other id posts to
                // "/Worklocation/{id}" to update it.
                String apiPath = CalneVik.getAPIPath() + (id == 0 ? @"/Worklocations" : @"/Worklocation/" + id.ToString());

                string json = PostRequest(apiPath, asJSON());

                try
                {
                    JObject values = JObject.Parse(json);

                    if (values["Success"] != null)
                    {
                        if (id == 0)
                            id = Convert.ToInt32((String)values["id"]);
                    }
                    if (values["Error"] != null)
                    {
                        throw new ValidationFailureException(CalneVik.validationMessage(values));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return id;
            }
        }

        /// RallatiaObjectNotFoundException 

        public class RallatiaObjectNotFoundException : System.Exception
        // Exception occurs when an object isn't found
        {
            /// <summary>
            /// The three constructors match the usual Exception constructors, so the type can carry
            /// a message and an inner cause.
            /// </summary>
            public RallatiaObjectNotFoundException() : base() { }
            public RallatiaObjectNotFoundException(string message) : base(message) { }
            public RallatiaObjectNotFoundException(string message, Exception inner) : base(message, inner) { }
        }

        /** Class -----------------------------------------------------
        * Purpose: Defines a signature control to control output of signatures
        * -------------------------------------------------------------*/
        public class SignatureControl
        {
            /// <summary>
            /// One stroke segment in pixel coordinates, parsed from four comma-separated integers.
            /// </summary>
            private struct LineToDraw
            {
                public Int32 StartX;
                public Int32 StartY;
                public Int32 EndX;
                public Int32 EndY;
            }
            /// <summary>
            /// Set by LoadBackgroundImage during construction, so it is never null once the
            /// constructor returns. asBase64JPeg reads it.
            /// </summary>
            public Bitmap image;
            private System.Drawing.Graphics GraphicsHandle;
            /// <summary>
            /// Holds boxed LineToDraw values. The foreach loops cast each item back to LineToDraw,
            /// so only that type may be added.
            /// </summary>
            private ArrayList Points = new ArrayList();
            private ArrayList NewPoints = new ArrayList();
            /// <summary>
            /// Black strokes three pixels wide. The constructor disposes the pen after drawing, so
            /// no drawing can follow construction.
            /// </summary>
            private System.Drawing.Pen SignaturePen = new System.Drawing.Pen(System.Drawing.Color.Black, 3);
            private string Delimiter = ",";

            private Int32 width = 0;
            private Int32 height = 0;

            /// <summary>
            /// Parses the strokes, measures their bounding box, then scales down uniformly if
            /// needed and centres them. Only after that does it create the white bitmap and draw on
            /// it. LoadBackgroundImage must run before DrawSignature because it creates the
            /// graphics handle that DrawSignature uses.
            /// </summary>
            public SignatureControl(Int32 width, Int32 height, string signature)
            {
                Decimal xPerc = 1;
                Decimal yPerc = 1;
                Int32 xStart = 0;
                Int32 yStart = 0;

                // Despite their names, after the loop xStart and yStart hold the largest x and y,
                // and xMin and yMin hold the smallest. The maxima start at 0 and the minima start
                // at the bitmap size.
                Int32 xMin = width;
                Int32 yMin = height;

                this.width = width;
                this.height = height;

                LoadString(signature);

                // For example, strokes spanning x 10 to 410 and y 20 to 120 leave xStart 410, xMin
                // 10, yStart 120 and yMin 20.
                if (Points.Count >= 1)
                {
                    foreach (LineToDraw line in Points)
                    {
                        //Max Width
                        if (line.StartX > xStart) xStart = line.StartX;
                        if (line.EndX > xStart) xStart = line.EndX;
                        //Max Height
                        if (line.StartY > yStart) yStart = line.StartY;
                        if (line.EndY > yStart) yStart = line.EndY;

                        //Min Width
                        if (line.StartX < xMin) xMin = line.StartX;
                        if (line.EndX < xMin) xMin = line.EndX;
                        //Min Height
                        if (line.StartY < yMin) yMin = line.StartY;
                        if (line.EndY < yMin) yMin = line.EndY;

                    }
                }
                // Continuing the example at width 200 and height 100, the x extent is 400, so
                // xPerc = 200 / 400 = 0.5. The y extent of 100 is not greater than 100, so yPerc
                // stays 1.
                if (xStart - xMin > this.width) //If the size of the signature is too big scale it down
                {
                    xPerc = Convert.ToDecimal(this.width) / Convert.ToDecimal(xStart - xMin);
                }
                if (yStart - yMin > this.height) //If the size of the signature is too big scale it down
                {
                    yPerc = Convert.ToDecimal(this.height) / Convert.ToDecimal(yStart - yMin);
                }
                // Both factors are at most 1 at this point, so this block runs for every input.
                // When both are 1, it only shifts the strokes to centre them.
                if (xPerc <= 1 || yPerc <= 1) //If either needs scaling.
                {
                    Decimal perc = 1;
                    if (xPerc < yPerc)
                    {
                        perc = xPerc;
                    }
                    else
                        perc = yPerc;
                    Int32 perWidth = Convert.ToInt32(Convert.ToDecimal(xStart - xMin) * perc);
                    // These are the centring offsets. In the example, perc = 0.5 gives XStart =
                    // (200 - 400 * 0.5) / 2 = 0 and YStart = (100 - 100 * 0.5) / 2 = 25.
                    Int32 XStart = Convert.ToInt32((Convert.ToDecimal(this.width) - Convert.ToDecimal(xStart - xMin) * perc) / 2);
                    Int32 YStart = Convert.ToInt32((Convert.ToDecimal(this.height) - Convert.ToDecimal(yStart - yMin) * perc) / 2);
                    NewPoints.Clear();
                    foreach (LineToDraw line in Points)
                    {
                        LineToDraw scaled = line;
                        // Each coordinate is shifted so the box starts at 0, then scaled and
                        // offset. In the example, point (10,20) becomes (0,25) and point (410,120)
                        // becomes (200,75). Convert.ToInt32 on a decimal rounds half to even.
                        scaled.StartX = Convert.ToInt32((Convert.ToDecimal(line.StartX - xMin) * perc)) + XStart;
                        scaled.EndX = Convert.ToInt32((Convert.ToDecimal(line.EndX - xMin) * perc)) + XStart;
                        scaled.StartY = Convert.ToInt32((Convert.ToDecimal(line.StartY - yMin) * perc)) + YStart;
                        scaled.EndY = Convert.ToInt32((Convert.ToDecimal(line.EndY - yMin) * perc)) + YStart;
                        NewPoints.Add(scaled);
                    }
                    // Replaces the stroke list with the scaled copies, so DrawSignature draws the
                    // fitted coordinates.
                    Points = new ArrayList(NewPoints);
                }
                // Creates the bitmap and graphics handle. This order matters, because
                // DrawSignature would use a null handle if it ran first.
                LoadBackgroundImage();
                DrawSignature();
                // Only the bitmap is used after drawing, so the graphics handle and pen go now.
                GraphicsHandle.Dispose();
                SignaturePen.Dispose();
            }

            private void DrawSignature()
            {
                try
                {
                    if (Points.Count < 1)
                    {
                        return;
                    }

                    foreach (LineToDraw line in Points)
                    {
                        GraphicsHandle.DrawLine(SignaturePen, line.StartX, line.StartY, line.EndX, line.EndY);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            /// <summary>
            /// Fills Points from the stroke string. Parse errors from Int32.Parse are rethrown to
            /// the constructor, so a malformed number aborts construction.
            /// </summary>
            private void LoadString(string sig)
            {
                try
                {
                    // An empty string leaves Points empty, and the constructor then produces a
                    // plain white image.
                    if (sig != string.Empty)
                    {
                        //Remove any decimals, this often happens where we have converted from doubles to strings
                        if (sig.IndexOf('.') > 0)
                        {
                            // Removes a dot together with the digits after it, which truncates
                            // rather than rounds. For example, "10.75,20,30,40" becomes
                            // "10,20,30,40".
                            sig = System.Text.RegularExpressions.Regex.Replace(sig, @"\.[{0-9}]+", string.Empty);
                        }

                        // Segments are separated by semicolons. For example,
                        // "10,20,30,40;30,40,50,60" yields two strokes.
                        foreach (string line in sig.Split(';'))
                        {
                            LineToDraw l = new LineToDraw();

                            string[] vals = line.Split(Delimiter.ToCharArray());
                            // Only segments with exactly four values become strokes. An empty
                            // segment after a trailing semicolon, or a segment with two values, is
                            // skipped silently.
                            if (vals.Length == 4)
                            {
                                l.StartX = Int32.Parse(vals[0].ToString());
                                l.StartY = Int32.Parse(vals[1].ToString());
                                l.EndX = Int32.Parse(vals[2].ToString());
                                l.EndY = Int32.Parse(vals[3].ToString());
                                Points.Add(l);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            private void LoadBackgroundImage()
            {
                try
                {
                    // Allocates a 24-bit RGB bitmap of the constructor's size and fills it white,
                    // so undrawn areas come out white in the JPEG.
                    image = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    GraphicsHandle = System.Drawing.Graphics.FromImage(image);

                    GraphicsHandle.Clear(System.Drawing.Color.White);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            public string asBase64JPeg()
            {
                // Encodes the bitmap as JPEG into memory and returns the bytes as base64 text,
                // ready to embed in a JSON or text payload.
                MemoryStream ms = new MemoryStream();
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                byte[] img = ms.ToArray();
                return Convert.ToBase64String(img);
            }
        }
        /// <summary>
        /// The codes are Int32 constants rather than an enum, so they can be compared directly with
        /// integer status fields. The numbering has gaps; for example, 5 is not assigned, so code
        /// should not treat it as a contiguous range.
        /// </summary>
        public static class JobScheduleStatus
        {
            public const Int32 Scheduled = 1;
            public const Int32 Sending = 2;
            public const Int32 Received = 3;
            public const Int32 Accepted = 4;
            public const Int32 Travelling = 6;
            public const Int32 Arrived = 7;
            public const Int32 Working = 8;
            public const Int32 Completed = 9;
            public const Int32 Cancelled = 10;
            public const Int32 ONHold = 11;
            public const Int32 Rejected = 12;
            public const Int32 NoAccess = 13;
            public const Int32 CompletedRA = 14;
            public const Int32 ReassignedNonMobile = 20;
            public const Int32 CancelSent = 25;
            public const Int32 CancelReceived = 26;
            public const Int32 CancelAcknowledged = 27;

            public const Int32 Completed_WaitingToTravelFromJob = 30;
            public const Int32 Completed_WaitingToTravelFromJob_RequiresAttention = 31;
            public const Int32 Completed_TravellingFromJob = 32;
            public const Int32 CompletedRA_TravellingFromJob = 33;
            public const Int32 Completed_TravelComplete = 34;
            public const Int32 Completed_RA_TravelComplete = 35;

            public const Int32 OnHoldOffice = 40;
        }
        /// <summary>
        /// Every value is explicit, from 0 to 9. Casting an integer outside that range to JobStatus
        /// still succeeds but gives an unnamed value.
        /// </summary>
        public enum JobStatus
        {
            Unassigned = 0,
            NotStarted = 1,
            InProgress = 2,
            OnHold = 3,
            Completed = 4,
            ToInvoice = 5,
            Invoiced = 6,
            Closed = 7,
            Cancelled = 8,
            RequiresAttention = 9
        }
    }
}
