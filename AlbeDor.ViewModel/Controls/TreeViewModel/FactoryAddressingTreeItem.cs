/*
 * Turns addressing model objects into tree items. Each registered model type is mapped to a
 * factory method that wraps the entity in the matching tree item class with its FilterType. Get
 * first looks up the entity's exact runtime type, then falls back to a registered base type.
 * Anything unregistered becomes a plain EntityTreeItem with FilterType.None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;

namespace AlbeDor.ViewModel.Controls.TreeViewModel
{
    class FactoryAddressingTreeItem
    {
        private readonly IAddressingManager _addressingManager;

        /// <summary>
        /// Keys are exact model types. Every factory method casts its argument to its key type,
        /// which holds because Get passes an entity only to a factory whose key is that entity's
        /// type or one of its base classes.
        /// </summary>
        private readonly Dictionary<Type, Func<LCObject, EntityTreeItem>> _dictionary;

        public FactoryAddressingTreeItem(IAddressingManager addressingManager)
        {
            _addressingManager = addressingManager;
            _dictionary = new Dictionary<Type, Func<LCObject, EntityTreeItem>>();
            _dictionary[typeof(LCAddressDeviceGroup)] = CreateAddressGroup;
            _dictionary[typeof(LCAddressDevice)] = CreateAddressDevice;
            _dictionary[typeof(LCAddressDevicePort)] = CreateAddressDevicePort;
            _dictionary[typeof(LCAddressUniverseGroup)] = CreateUniverseGroup;
            _dictionary[typeof(LCAddressUniverse)] = CreateAddressUniverse;
        }
        public EntityTreeItem Get(LCObject entity)
        {
            if (null == entity) throw new ArgumentNullException(nameof(entity));
            var type = entity.GetType();
            if (_dictionary.TryGetValue(type, out var create))
                return create(entity);
            // Subclass fallback: if several registered types are base classes of the entity's
            // type, the first one the dictionary enumerates is used.
            var key = _dictionary.Keys.FirstOrDefault(t => type.IsSubclassOf(t));
            return key == null ? CreateDefaultItem(entity) : _dictionary[key](entity);
        }
        private EntityTreeItem CreateDefaultItem(LCObject entity)
        {
            return new EntityTreeItem(entity, FilterType.None);
        }
        private EntityTreeItem CreateAddressGroup(LCObject entity)
        {
            return new AddressGroupTreeItem((LCAddressDeviceGroup)entity, FilterType.AddressGroup);
        }
        private EntityTreeItem CreateAddressDevice(LCObject entity)
        {
            return new AddressDeviceTreeItem((LCAddressDevice)entity, FilterType.AddressDevice);
        }

        private EntityTreeItem CreateAddressDevicePort(LCObject entity)
        {
            return new AddressDevicePortTreeItem((LCAddressDevicePort)entity, FilterType.AddressDevicePort);
        }
        /// <summary>
        /// Universe groups get no dedicated item class, only their own filter type.
        /// </summary>
        private EntityTreeItem CreateUniverseGroup(LCObject entity)
        {
            return new EntityTreeItem((LCAddressUniverseGroup)entity, FilterType.AddressUniverseGroup);
        }

        private EntityTreeItem CreateAddressUniverse(LCObject entity)
        {
            // Uses as instead of a cast. A UniverseTreeItem is the only item here that also gets
            // the addressing manager.
            return new UniverseTreeItem(_addressingManager, entity as LCAddressUniverse, FilterType.AddressUniverse);
        }

    }
}
