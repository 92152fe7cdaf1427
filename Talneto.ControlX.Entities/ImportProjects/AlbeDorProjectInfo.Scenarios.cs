/*
 * Holds a project's settings and decides equality from only the Art-Net start address, the
 * encoding-region list and the scenario list, each compared in order; format, version, IpAddress,
 * display size and laser scenarios play no part.
 */
using Talneto.ControlX.Entities.Scenarios;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talneto.ControlX.Entities.ImportProjects;

public class AlbeDorProjectInfo : IEquatable<AlbeDorProjectInfo>
{
   public string format { get; set; }
   public string version { get; set; }
   public string IpAddress { get; set; }
   public float DisplayGraphWidth { get; set; }
   public float DisplayGraphHeight { get; set; }
   public string Net0IpAddress { get; set; }
   public List<AlbeDorProjectIp> Ips { get; set; }
   public List<Scenario> Scenarios { get; set; }

   public List<LaserScenario> LaserScenarios { get; set; }

   /// <summary>
   /// Each check returns false at the first mismatch, so lists holding the same items in a
   /// different order count as unequal.
   /// </summary>
   public bool Equals(AlbeDorProjectInfo other)
   {
      if (Net0IpAddress != other.Net0IpAddress)
         return false;
      if (Ips.Count != other.Ips.Count)
         return false;
      for (int i = 0; i < Ips.Count; i++)
      {
         if (Ips[i].ID != other.Ips[i].ID)
            return false;
         // SequenceEqual compares the devices position by position using their default equality.
         if (!Ips[i].ArtnetNodeDevices.SequenceEqual(other.Ips[i].ArtnetNodeDevices))
            return false;
      }
      if (Scenarios.Count != other.Scenarios.Count)
         return false;
      for (int i = 0; i < Scenarios.Count; i++)
      {
         if (Scenarios[i] != other.Scenarios[i])
            return false;
      }
      return true;
   }
}
