/*
 * Keeps four separate in-memory lists of repository items (scene objects, lamps, motion sensors
 * and light sensors), each created empty by the constructor, together with a settable file path.
 * Each list is exposed only as an enumerable.
 */
using AlbeDor.Serialization;
using System.Collections.Generic;
using AlbeDor.Global;

namespace AlbeDor.Core.Services.RepositoryManager
{
    /// <summary>
    /// 储存库
    /// </summary>
    public class Repository
    {
		private readonly List<RepositorySceneObject> _sceneObjects;
		/// <summary>
		/// Callers can enumerate the list but cannot add to it through this property, so only code
		/// inside this class changes it.
		/// </summary>
		public IEnumerable<RepositorySceneObject> SceneObjects => _sceneObjects;
		private readonly List<RepositoryLamp> _lamps;
		public IEnumerable<RepositoryLamp> Lamps=> _lamps;
		private readonly List<RepositoryMotionSensor> _motionSensors;
		public IEnumerable<RepositoryMotionSensor> MotionSensors => _motionSensors;
		private readonly List<RepositoryLightSensor> _lightSensors;
		public IEnumerable<RepositoryLightSensor> LightSensors => _lightSensors;

		public Repository() 
        {
			_sceneObjects = new List<RepositorySceneObject>();
			_lamps = new List<RepositoryLamp>();
			_motionSensors = new List<RepositoryMotionSensor>();
			_lightSensors = new List<RepositoryLightSensor>();
		}

		public string FilePath { get; set; }//文件路径
	}
}
