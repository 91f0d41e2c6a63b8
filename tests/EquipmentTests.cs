/*
 * Exercises equipment, equipment types with their attributes and questions, master equipment, and
 * tasks on equipment, sites and jobs through the shared service. Two helpers save an attribute
 * whose external reference doubles as its name, and a type linked to given attributes in argument
 * order. Each test builds its records, checks them through id, reference and list lookups, and
 * ends by deleting, so later steps depend on earlier saves having assigned ids.
 */
using System;
using System.Linq;
using MiroVio;
using Newtonsoft.Json.Linq;
using Xunit;

[Collection("service")]
public class EquipmentTests
{
    public EquipmentTests(ServiceFixture fixture)
    {
    }

    /// <summary>
    /// Saves a text attribute whose field name equals its external reference, so the reference also
    /// identifies it in assertions.
    /// </summary>
    static CalneVik.EquipmentAttribute Attribute(string extref)
    {
        CalneVik.EquipmentAttribute attribute = new CalneVik.EquipmentAttribute { external_ref = extref, field_name = extref, field_type = "text" };
        attribute.Save();
        return attribute;
    }

    /// <summary>
    /// Saves the type, then links each attribute with its index as order, so TypeWith(x, a, b)
    /// gives a order 0 and b order 1.
    /// </summary>
    static CalneVik.EquipmentType TypeWith(string extref, params CalneVik.EquipmentAttribute[] attributes)
    {
        CalneVik.EquipmentType type = new CalneVik.EquipmentType { external_ref = extref, title = extref };
        type.Save();
        for (int i = 0; i < attributes.Length; i++)
            type.AddEquipmentAttribute(new CalneVik.EquipmentTypesEquipmentAttribute(attributes[i].id, i, attributes[i].external_ref));
        return type;
    }

    [Fact]
    public void EquipmentIsSavedWithAttributeValuesReshapedByItsTypeAndUpdated()
    {
        CalneVik.EquipmentAttribute make = Attribute("EQ-MAKE"), size = Attribute("EQ-SIZE"), colour = Attribute("EQ-COLOUR");
        CalneVik.EquipmentType boiler = TypeWith("EQ-BOILER", make, size);
        TypeWith("EQ-PUMP", size, colour);

        // Loading by an unknown reference leaves id 0, giving a blank object to fill in.
        CalneVik.Equipment equipment = new CalneVik.Equipment("EQ-1");
        Assert.Equal(0, equipment.id);
        equipment.external_ref = "EQ-1";
        equipment.title = "Boiler 1";
        // No equipment type yet, so the save is refused.
        Assert.Throws<CalneVik.ValidationFailureException>(() => equipment.Save());
        equipment.equipment_type_id = boiler.id;
        // Setting the type fills attributeValues with one slot per type attribute, in link order.
        Assert.Equal(new[] { "EQ-MAKE", "EQ-SIZE" }, equipment.attributeValues.Select(v => v.equipment_attribute_extref));
        Assert.True(equipment.setAttributeUsingExtRef("EQ-MAKE", "Acme"));
        equipment.setAttributeUsingExtRef("EQ-SIZE", "30kW");
        int id = equipment.Save();
        Assert.Equal(id, CalneVik.getEquipmentID("EQ-1"));

        CalneVik.Equipment loaded = new CalneVik.Equipment("EQ-1");
        Assert.Equal("Acme", loaded.getAttributeUsingExtRef("EQ-MAKE"));
        Assert.Equal(2, loaded.getAttributeValues().Count);
        int sizeValue = loaded.getAttributeValues().Single(v => v.equipment_attribute_id == size.id).id;
        Assert.Equal("EQ-SIZE", new CalneVik.EquipmentAttributeValue(sizeValue).equipment_attribute_extref);
        Assert.Equal(1, new CalneVik.EquipmentTypesEquipmentAttribute(sizeValue).order);
        // Switching from boiler to pump reshapes the values: EQ-MAKE is dropped, EQ-SIZE keeps
        // 30kW and EQ-COLOUR is added empty.
        Assert.True(loaded.setEquipmentTypeUsingExtRef("EQ-PUMP"));
        Assert.Equal(new[] { "EQ-SIZE", "EQ-COLOUR" }, loaded.attributeValues.Select(v => v.equipment_attribute_extref));
        Assert.Equal("30kW", loaded.getAttributeUsingExtRef("EQ-SIZE"));
        loaded.setAttributeUsingExtRef("EQ-COLOUR", "red");
        loaded.Save();
        // After saving, a fresh load no longer returns the dropped attribute's value.
        Assert.Null(new CalneVik.Equipment(id).getAttributeUsingExtRef("EQ-MAKE"));
        Assert.Equal("red", new CalneVik.Equipment(id).getAttributeUsingExtRef("EQ-COLOUR"));

        loaded.title = "Pump 1";
        // SaveNoAttributes writes the title, while the stored attribute values, checked next, stay
        // as they were.
        loaded.SaveNoAttributes();
        Assert.Equal("Pump 1", new CalneVik.Equipment(id).title);
        Assert.Equal("red", new CalneVik.Equipment(id).getAttributeUsingExtRef("EQ-COLOUR"));
        // updateEquipment takes an array of objects, each wrapping fields under an Equipment key;
        // only id and serial_no are sent here.
        Assert.True(CalneVik.updateEquipment(new JArray(new JObject(new JProperty("Equipment", new JObject(new JProperty("id", id), new JProperty("serial_no", "SN-9")))))));
        Assert.Equal("SN-9", new CalneVik.Equipment(id).serial_no);
        Assert.Contains(CalneVik.getEquipmentList(), e => e.id == id && e.title == "Pump 1");

        Assert.True(loaded.Delete());
        // Deleting twice returns false the second time, and loading the id afterwards throws.
        Assert.False(loaded.Delete());
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => new CalneVik.Equipment(id));
    }

    [Fact]
    public void EquipmentTypesHoldAttributesAndQuestionsAndCopyThem()
    {
        CalneVik.EquipmentAttribute flow = new CalneVik.EquipmentAttribute { external_ref = "ET-FLOW", field_name = "Flow", field_type = "dropdown" };
        flow.options.Add("low");
        flow.options.Add("high");
        flow.Save();
        // Dropdown options come back in the order they were added.
        Assert.Equal(new[] { "low", "high" }, new CalneVik.EquipmentAttribute("ET-FLOW").options);
        Assert.Equal("Flow", new CalneVik.EquipmentAttribute(flow.id).field_name);
        Assert.Equal(flow.id, CalneVik.getEquipmentAttributeID("ET-FLOW"));
        Assert.Contains(CalneVik.getEquipmentAttributeList(), a => a.id == flow.id && a.options.Count == 2);

        CalneVik.EquipmentType type = TypeWith("ET-TYPE #2", flow, Attribute("ET-HEAD"));
        // A reference containing a space and a hash still resolves.
        Assert.Equal(type.id, CalneVik.getEquipmentTypeID("ET-TYPE #2"));
        Assert.Equal(new[] { "ET-FLOW", "ET-HEAD" }, new CalneVik.EquipmentType("ET-TYPE #2").equipmentAttributes.Select(a => a.external_ref));
        Assert.True(type.RemoveEquipmentAttribute(flow.id));
        Assert.Equal(new[] { "ET-HEAD" }, type.getAttributes().Select(a => a.external_ref));
        // Removing an attribute that is no longer linked throws not found rather than returning
        // false.
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => type.RemoveEquipmentAttribute(flow.id));

        CalneVik.EquipmentTypeQuestion question = new CalneVik.EquipmentTypeQuestion { field_name = "Safe?", field_type = "radio" };
        question.options.Add("yes");
        // Adding the question saves it, giving it an id and this type's id.
        type.AddEquipmentTypeQuestion(question);
        Assert.Equal(type.id, new CalneVik.EquipmentTypeQuestion(question.id).equipment_type_id);
        // Reloaded by id before renaming, so its stored options survive the save.
        question = new CalneVik.EquipmentTypeQuestion(question.id) { field_name = "Is it safe?" };
        question.Save();
        Assert.Equal(new[] { "Is it safe?" }, type.getEquipmentTypeQuestions().Select(q => q.field_name));
        Assert.Equal(new[] { "yes" }, type.getEquipmentTypeQuestions()[0].options);
        // asJSON output parses back through the JObject constructor, which also accepts JSON with
        // no id.
        Assert.Equal("Is it safe?", new CalneVik.EquipmentTypeQuestion(JObject.Parse(question.asJSON())).field_name);
        Assert.Equal(new[] { "yes" }, new CalneVik.EquipmentTypeQuestion(JObject.Parse("{\"field_name\":\"Safe?\",\"options\":[\"yes\"]}")).options);
        // Saving under an id with no record is refused as a validation failure, not a not-found.
        Assert.Throws<CalneVik.ValidationFailureException>(() => new CalneVik.EquipmentTypeQuestion { id = 99999, field_name = "Gone" }.Save());

        CalneVik.EquipmentType copy = new CalneVik.EquipmentType { external_ref = "ET-COPY", title = "Copy" };
        copy.Save();
        // The copy takes the source type's current links, so only ET-HEAD, as ET-FLOW was removed
        // above, plus its one question.
        Assert.True(copy.copyQuestionsAndAttributesFrom(type.id));
        Assert.Equal(new[] { "ET-HEAD" }, copy.equipmentAttributes.Select(a => a.external_ref));
        Assert.Equal(new[] { "Is it safe?" }, copy.getEquipmentTypeQuestions().Select(q => q.field_name));
        Assert.Contains(CalneVik.getEquipmentTypeList(), t => t.id == copy.id && t.title == "Copy");

        CalneVik.EquipmentAttributeValue value = new CalneVik.EquipmentAttributeValue { equipment_id = 5, equipment_attribute_id = flow.id, value = "low" };
        value.Save();
        // An attribute value can be saved on its own and read back by its id.
        Assert.Equal("low", new CalneVik.EquipmentAttributeValue(value.id).value);
    }

    [Fact]
    public void MasterEquipmentIsSavedWithAttributeValuesAndDeleted()
    {
        CalneVik.EquipmentType type = TypeWith("ME-TYPE", Attribute("ME-RATING"));
        CalneVik.MasterEquipment master = new CalneVik.MasterEquipment { external_ref = "ME-1", title = "Model X" };
        // Like equipment, a master is refused until it has a type.
        Assert.Throws<CalneVik.ValidationFailureException>(() => master.Save());
        Assert.True(master.setEquipmentTypeUsingExtRef("ME-TYPE"));
        Assert.Equal(type.id, master.equipment_type_id);
        // Set after the type, whose ME-RATING attribute supplies the slot being filled.
        Assert.True(master.setAttributeUsingExtRef("ME-RATING", "A+"));
        int id = master.Save();
        Assert.Equal(id, CalneVik.getMasterEquipmentID("ME-1"));

        CalneVik.MasterEquipment loaded = new CalneVik.MasterEquipment(id);
        Assert.Equal("Model X", loaded.title);
        CalneVik.MasterEquipmentAttributeValue value = loaded.getAttributeValues().Single();
        Assert.Equal("A+", value.value);
        CalneVik.MasterEquipmentAttributeValue byId = new CalneVik.MasterEquipmentAttributeValue(value.id);
        Assert.Equal(id, byId.master_equipment_id);
        // A value loaded by its own id carries its master's id and the attribute's reference.
        Assert.Equal("ME-RATING", byId.equipment_attribute_extref);
        byId.value = "B";
        byId.Save();
        // Saving the value alone changes what a fresh load of the master shows.
        Assert.Equal("B", new CalneVik.MasterEquipment(id).attributeValues.Single().value);

        Assert.True(loaded.Delete());
        Assert.False(loaded.Delete());
        Assert.Throws<CalneVik.RallatiaObjectNotFoundException>(() => new CalneVik.MasterEquipment(id));
    }

    [Fact]
    public void TasksOfEquipmentSitesAndJobsAreAddedListedCompletedAndDeleted()
    {
        CalneVik.Equipment equipment = new CalneVik.Equipment { title = "Lift" };
        CalneVik.Site site = new CalneVik.Site { name = "Tower" };
        site.Save();
        // The equipment is never saved directly; it reaches the service through addEquipment.
        site.addEquipment(equipment);
        Assert.Empty(equipment.getActiveEquipmentTasks());
        CalneVik.EquipmentTask oil = new CalneVik.EquipmentTask { text = "Oil", quantity = 2, external_ref = "OIL #5" };
        equipment.AddEquipmentTask(oil);
        equipment.AddEquipmentTask(new CalneVik.EquipmentTask { text = "Check", external_ref = "CHECK" });
        Assert.Equal(2, equipment.getActiveEquipmentTasks().Count);
        CalneVik.EquipmentTask loaded = new CalneVik.EquipmentTask(oil.id);
        loaded.quantity_done = 2;
        // IsComplete holds once quantity_done reaches quantity: 2 of 2 here, while 1 of 3 for the
        // job task below is not.
        Assert.True(loaded.IsComplete);
        loaded.Save();
        // Completed tasks drop out of the active list but remain reachable by reference.
        Assert.Equal(new[] { "Check" }, equipment.getActiveEquipmentTasks().Select(t => t.text));
        Assert.Equal(new[] { oil.id }, equipment.getEquipmentTasksByExtRef("OIL #5").Select(t => t.id));
        Assert.True(new CalneVik.EquipmentTask(equipment.getEquipmentTasksByExtRef("CHECK")[0].id).Delete());
        Assert.Empty(equipment.getActiveEquipmentTasks());
        // Setting equipment_id and saving attaches a task just as AddEquipmentTask does.
        CalneVik.EquipmentTask grease = new CalneVik.EquipmentTask { equipment_id = equipment.id, text = "Grease" };
        grease.Save();
        Assert.Equal(new[] { "Grease" }, equipment.getActiveEquipmentTasks().Select(t => t.text));
        Assert.True(grease.Delete());
        Assert.False(grease.Delete());

        CalneVik.SiteTask sweep = new CalneVik.SiteTask { text = "Sweep", external_ref = "SWEEP" };
        site.AddSiteTask(sweep);
        Assert.Equal(new[] { "Sweep" }, site.getActiveSiteTasks().Select(t => t.text));
        Assert.Single(site.getSiteTasksByExtRef("SWEEP"));
        CalneVik.SiteTask done = new CalneVik.SiteTask(sweep.id) { quantity_done = 1 };
        // No quantity was given for Sweep, yet one done already counts as complete.
        Assert.True(done.IsComplete);
        done.Save();
        Assert.Empty(site.getActiveSiteTasks());
        Assert.True(done.Delete());
        Assert.False(done.Delete());
        // A deleted task is gone from reference lookups too.
        Assert.Empty(site.getSiteTasksByExtRef("SWEEP"));
        CalneVik.SiteTask mop = new CalneVik.SiteTask { site_id = site.id, text = "Mop" };
        mop.Save();
        Assert.Equal(new[] { "Mop" }, site.getActiveSiteTasks().Select(t => t.text));

        CalneVik.Job job = ServiceFixture.SavedJob("TASK-JOB");
        CalneVik.JobTask paint = new CalneVik.JobTask { text = "Paint", quantity = 3, external_ref = "PAINT" };
        job.AddJobTask(paint);
        Assert.Equal(new[] { "Paint" }, job.getJobTasks().Select(t => t.text));
        CalneVik.JobTask painted = new CalneVik.JobTask(paint.id) { quantity_done = 1 };
        Assert.False(painted.IsComplete);
        painted.Save();
        // The partial progress is saved and read back through the reference lookup.
        Assert.Equal(1, job.getJobTasksByExtRef("PAINT")[0].quantity_done);
        Assert.True(painted.Delete());
        Assert.False(painted.Delete());
        Assert.Empty(job.getJobTasks());
        CalneVik.JobTask sand = new CalneVik.JobTask { job_id = job.id, text = "Sand" };
        sand.Save();
        Assert.Equal(new[] { "Sand" }, job.getJobTasks().Select(t => t.text));
    }
}
