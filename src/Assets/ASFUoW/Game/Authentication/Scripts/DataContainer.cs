/*
 * Holds one deserialized backend model behind a typed wrapper, so the services work with base
 * types while each game keeps its own subclasses. The base class stores the concrete model Type
 * for deserialization, and the generic subclasses expose the model as a typed Data field. Every
 * SetData raises DataChanged, which GameAuthentication listens to. Parse turns raw JSON into the
 * model, either by building a new one or by merging into the current one.
 */
using System;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.UserAuthentication
{
    public abstract class DataContainer<TBase> where TBase: ResponseData
    {
        /// <summary>
        /// The concrete model type, which is the T of the generic subclass. Parse uses it, and so
        /// do requests such as GetUser and GetGameData, to deserialize into the game's own class.
        /// </summary>
        public readonly Type    ModelType;
        
        public event Action DataChanged;
        public abstract TBase GenericData { get; }
        
        protected DataContainer(Type modelType)
        {
            this.ModelType = modelType;
        }

        /// <summary>
        /// When no model is held yet, the JSON is deserialized as ModelType. Otherwise
        /// PopulateObject overwrites, on the existing instance, only the fields present in the
        /// JSON. Either way SetData runs and raises DataChanged. Only JsonReaderException, which
        /// means malformed JSON, returns false; other exceptions propagate to the caller.
        /// </summary>
        public bool Parse(string rawData)
        {
            try
            {
                TBase instance = this.GenericData;
                if (instance == null)
                {
                    instance = JsonConvert.DeserializeObject(rawData, this.ModelType) as TBase;
                }
                else
                {
                    JsonConvert.PopulateObject(rawData, instance);
                }

                this.SetData(instance);
            }
            catch (JsonReaderException)
            {
                return false;
            }

            return true;
        }
        
        public abstract void SetData(ResponseData data);

        protected void RaiseDataChanged()
        {
            this.DataChanged?.Invoke();
        }
    }

    public abstract class GameDataContainer : DataContainer<BaseGameDataModel>
    {
        protected GameDataContainer(Type modelType) : base(modelType)
        {
        }
    }

    public abstract class PlayerDataContainer : DataContainer<BasePlayerDataModel>
    {
        protected PlayerDataContainer(Type modelType) : base(modelType)
        {
        }
    }
    
    public class GameDataContainer<T> : GameDataContainer where  T : BaseGameDataModel
    {
        public T Data;
        
        public GameDataContainer() : base(typeof(T))
        {
            
        }

        public override BaseGameDataModel GenericData => this.Data;
        
        /// <summary>
        /// The as cast stores a model of another type as null, and DataChanged is raised
        /// regardless.
        /// </summary>
        public override void SetData(ResponseData data)
        {
            this.Data = data as T;
            RaiseDataChanged();
        }
    }

    public class PlayerDataContainer<T> : PlayerDataContainer where T : BasePlayerDataModel
    {
        public T Data;
        
        public PlayerDataContainer() : base(typeof(T))
        {
        }

        public override BasePlayerDataModel GenericData => this.Data;

        public override void SetData(ResponseData data)
        {
            this.Data = data as T;
            RaiseDataChanged();
        }
    }
}
