/*
 * Merges duplicate lamps from the DBA's fake lamp list and marks the kept ones as reusable LED
 * data. For each listed lamp, a FixerLamp snapshot of its properties is compared with the
 * snapshots already kept. The first lamp with a given snapshot is registered and its LampData row
 * gets IsReusableLed = 1. A later equal lamp is destroyed, and its parent's geometry combi is
 * pointed at the registered lamp. A lamp with no parent is destroyed outright, so it never becomes
 * a target for later duplicates. After the loop the database is cleaned up and every IsReusableLed
 * still NULL is set to 0 in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Structure.FixTools
{
  internal class AbsoluteEquipmentFixer : IIssueFixer
  {
    private DBA _dba;

    public void FixIssue(string pathToDatabaseToUpdate)
    {
      _dba = new DBA(pathToDatabaseToUpdate, false);
      _dba.OpenDBConnection();
      try
      {
        // Keyed by the kept lamp's ID and searched by value through FixerLamp.Equals, so lamps 10
        // and 11 with identical properties leave only 10 here.
        var lampRegistry = new Dictionary<int, FixerLamp>();
      
        DataTable fakeLamps = _dba.GetFakeLampList();
        int all = fakeLamps.Rows.Count;
        int counter = 0;
        foreach (DataRow row in fakeLamps.Rows)
        {
          counter ++;
          // Reports progress as "counter/all", e.g. "3/20" for the third of twenty rows.
          InvokeProgressChanged($"{counter}/{all}");
          int lampId = Convert.ToInt32(row["ID"]);
          int lampDataId = Convert.ToInt32(row["LampDataID"]);
          var lamp = _dba.GetLampUsingFileCache(lampId);
          var assessmentLamp = CreateFixerLamp(lamp);
          List<Node> parents = _dba.GetParentNodes(lampId, false);
          if (parents.Any())
          {
            GeometryCombi combi = _dba.GetGeometryCombi(parents.First().Id);
            if (!lampRegistry.ContainsValue(assessmentLamp))
            {
              lampRegistry.Add(lampId, assessmentLamp);
              AddIsReusableLedFlag(lampDataId);
            }
            else
            {
              // Finds the registered lamp's ID by a linear search over the values. It then swaps
              // the first LampGeometry in the parent's combi for that lamp and saves the combi, so
              // lamp 11's parent ends up showing lamp 10.
              int id = lampRegistry.First(x => x.Value.Equals(assessmentLamp)).Key;
              _dba.DestroyLamp(lampId);
              Geometry fake = combi.Geometries.First(x => x is LampGeometry);
              combi.Geometries.Remove(fake);
              combi.Geometries.Add(_dba.GetLampUsingFileCache(id));

              _dba.SaveGeometryCombi(combi);
            }
          }
          else
          {
            _dba.DestroyLamp(lampId);
          }
        }

      
        _dba.CleanUpDatabase();

        try
        {
          _dba.BeginTransaction();
          _dba.ExecuteDBNonQuery("UPDATE LampData SET IsReusableLed = 0 WHERE IsReusableLed is NULL;", null, true);
          _dba.EndTransaction();
        }
        catch (Exception)
        {
          _dba.RollBackTransaction();
          throw;
        }
      }
      finally
      {
        // The connection is closed also when a lamp or the final update fails.
        _dba.CloseDBConnection();
      }
      // Raised only after the loop and the final update succeed; an exception skips it.
      InvokeEquipmentUpdateFinished();
    }

    private void AddIsReusableLedFlag(int lampDataId)
    {
      _dba.ExecuteDBNonQuery(string.Format("UPDATE LampData SET IsReusableLed = 1 WHERE ID = {0};", lampDataId));
    }

    private FixerLamp CreateFixerLamp(LampGeometry lamp)
    {
      return new FixerLamp()
      {
        Name = lamp.GetName(),
        Number = lamp.GetNumber(),
        LampType = lamp.LampTypeID,
        SpectrumId = lamp.SpectrumRef.ID,
        LightColor = lamp.GetLampColor(),
        ColorTemperature = lamp.LampData.ColorTemperature,
        Cri = lamp.LampData.ColorIndex,
        Power = lamp.LampData.Power,
        Flux = lamp.LampData.Flux
      };
    }

    public bool UpdateRequired()
    {
      // FixIssue does not call this itself.
      if (DBA.IsRunningOnAutoUpdater)
        return false;

      if (!DBA.RunAbsoluteEquipmentFixer)
        return false;

      return true;
    }

    public event Action<string> ProgressChanged;

    private void InvokeProgressChanged(string value)
    {
      var handler = ProgressChanged;
      if (handler != null)
        handler(value);
    }

    public event Action EquipmentUpdateFinished;

    private void InvokeEquipmentUpdateFinished()
    {
      var handler = EquipmentUpdateFinished;
      if (handler != null)
        handler();
    }
  }
}
