/*
 * Holds the data for one ship hull loaded from content: its model, its emitter nodes grouped by
 * role, its named entity attach nodes, its equip slots and its handling attributes. The
 * content-reader constructor registers each loaded hull in HullManager.Hulls and uses its index
 * there as the ID. Clone builds a copy with its own model, attach nodes and equip nodes, and the
 * copy keeps that same ID. Each frame, Update pushes the model's world matrix and scale into the
 * nodes, and the equip insert and remove methods add or retire the vertex-stream and space-brake
 * emitters that ride on those nodes. ParseEmitterData must run before Update or any stream method,
 * because it creates EmitterNodes, Streams and both attached emitters.
 */
namespace CydeTia.Graphics.ThreeDimensional.Models
{
    using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Attached;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
    using CydeTia.Graphics.ThreeDimensional.VertexStreams;
    using CydeTia.Gameplay.Items.Equip;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
    using CydeTia.Gameplay.Items.Equip.Specialized;
    using CydeTia.Interfaces;
    using CydeTia.Gameplay.Items;
    using CydeTia.Util;
    using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
    using CydeTia.GameStateManagement;
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework.Content;
    using System.IO;

    public class Hull : IDable, IUnlockable
    {
        /// <summary>
        /// Purchase price keyed by Rank and read by Cost; a rank with no entry costs 1.
        /// </summary>
        public static readonly Dictionary<byte, int> Costs = new Dictionary<byte, int>() { { 0, 1 }, { 1, 1000 }, { 2, 1000 }, { 3, 1000 }, { 4, 20000 }, { 5, 75000 }, { 6, 2500000 } };
        public const bool DefaultUnlockState = false;
        public const byte MaxRank = 5;

        //Type
        public GameModel Model;

        //Attach node data
        public EmitterNode[] EmitterNodes;
        /// <summary>
        /// Keyed by the attach node's name. ParseAttachNodeData adds entries with Dictionary.Add,
        /// so two nodes sharing a name throw while loading.
        /// </summary>
        public Dictionary<string, EntityAttachNode> EntityAttachNodes;
        /// <summary>
        /// Holds the attach node names sorted once at load time by List.Sort's default string
        /// comparison. Clone passes this same array to the copy.
        /// </summary>
        public string[] SortedAttachNodeKeys;

        //Stream Emittter Nodes
        public EmitterNode[] EngineNodes;
        public EmitterNode[] AfterburnerNodes;
        public EmitterNode[] LeftTurnNodes;
        public EmitterNode[] RightTurnNodes;

        //Emitters
        public Dictionary<VStreamNode, List<VStreamEmitter>> Streams;
        /// <summary>
        /// The space-brake and origin emitters are both built on the last entry of EmitterNodes,
        /// which is the origin node that ParseEmitterData appends.
        /// </summary>
        public AttachedEmitter SpaceBrakeEmitter;
        public AttachedEmitter OriginEmitter;

        //Attributes
        private EmitterData[] EmitterData;
        public float EngineParticleScaleMod;
        public float EngineParticleVelocityMod;
        public float AfterburnerParticleScaleMod;
        public float AfterburnerParticleVelocityMod;
        public float TurnParticleScaleMod;
        public float TurnParticleVelocityMod;
        public float MaxXRotation;
        /// <summary>
        /// The clone constructor copies this value. The content constructor leaves it at 0.025.
        /// </summary>
        public float RotationEaseStiffness = 0.025f;
        public float AngularVelocityRatioEaseSpeed;
        public EquipNode[] EquipNodes;

        //Windows Form Information
        private string _LegacyName = null;
        /// <summary>
        /// Name's setter copies the first non-null value it is given into _LegacyName, and later
        /// sets leave it alone. ChangeName writes _Name directly, so a rename never touches
        /// LegacyName.
        /// </summary>
        private string _Name;
        public string LegacyName { get { return _LegacyName; } }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                // If Name is first set to null, LegacyName stays null and the next non-null set
                // fills it in.
                if (_LegacyName == null) _LegacyName = value;
            }
        }
        public int Cost
        {
            get
            {
                // Rank 4 looks up 20000. A rank missing from Costs, such as 9, falls through to 1.
                if (Costs.ContainsKey(this.Rank)) return Costs[this.Rank];
                return 1;
            }
        }
        public int FullCost
        {
            get
            {
                // Adds the hangar's forced research cost only while the hull is still locked; once
                // Unlocked is true, FullCost equals Cost.
                return Cost + (Unlocked ? 0 : HangerMainUIScreen.ForcedResearchCost);
            }
        }
        public float Mass;
        public float Maneuverability = 1f;
        public float Integrity;
        public float DefaultScale = 1f;
        public Archetype Archetype;
        public byte Rank;
        /// <summary>
        /// In the content constructor this is the sum that CalculateValue derives from EquipNodes;
        /// WeightedValue divides it by the archetype ratio.
        /// </summary>
        public float Value;
        public bool CanBeUnlockedByRandomShop = true;
        /// <summary>
        /// For hulls read from content this is the hull's index in HullManager.Hulls; clones keep
        /// the ID of the hull they came from.
        /// </summary>
        public ushort ID;
        public AttachedRotationType AttachedRotType;
        public bool Unlocked;
        public bool Owned;

        /// <summary>
        /// Hull constructor from content reader
        /// </summary>
        /// <param name="input"></param>
        public Hull(ContentReader input)
        {
            //Load model
            Model = input.ReadObject<GameModel>();

            //Load emitter data array
            EmitterData = input.ReadObject<EmitterData[]>();

            // Load the list of available equip slots 
            EquipNodes = input.ReadObject<EquipNode[]>();

            // Read attach node data
            AttachNode[] attachNodeData = input.ReadObject<AttachNode[]>();

            //Attributes
            EngineParticleScaleMod = input.ReadSingle();
            // ContentReader reads sequentially, so these nine floats must stay in the same order
            // the content was written in. Swapping two lines would load values into the wrong
            // fields without raising an error.
            EngineParticleVelocityMod = input.ReadSingle();
            AfterburnerParticleScaleMod = input.ReadSingle();
            AfterburnerParticleVelocityMod = input.ReadSingle();
            TurnParticleScaleMod = input.ReadSingle();
            TurnParticleVelocityMod = input.ReadSingle();
            MaxXRotation = input.ReadSingle();
            Mass = input.ReadSingle();
            Integrity = input.ReadSingle();

            //Parse emitter data into specialized lists
            ParseEmitterData(EmitterData);

            //Parse attach data into raw data as well as squeeze list into specialized dictionary
            ParseAttachNodeData(attachNodeData);

            //Precal string array
            List<string> nodeKeys = EntityAttachNodes.Keys.ToList();
            // Sorting once here spares later callers from sorting the keys on each use.
            nodeKeys.Sort();
            SortedAttachNodeKeys = nodeKeys.ToArray();

            //Calculate value of hull
            CalculateValue();

            // The ID is read from Count before Add, so it equals the index this hull is about to
            // take in the list.
            ID = (ushort)HullManager.Hulls.Count;
            HullManager.Hulls.Add(this);

            // The content constructor fixes this ease speed here instead of reading it from
            // content.
            AngularVelocityRatioEaseSpeed = 0.1825f;
            this.Unlocked = false;
            this.Owned = false;
        }

        /// <summary>
        /// clone constructor
        /// </summary>
        /// <param name="gameModel"></param>
        /// <param name="emitterData"></param>
        /// <param name="equipNodes"></param>
        /// <param name="sortedAttachKeys"></param>
        /// <param name="entityAttachNodes"></param>
        /// <param name="engScale"></param>
        /// <param name="engVel"></param>
        /// <param name="aftScale"></param>
        /// <param name="aftVel"></param>
        /// <param name="turnScale"></param>
        /// <param name="turnVel"></param>
        /// <param name="maxXRot"></param>
        /// <param name="rotationEase"></param>
        /// <param name="angularVelocityRatioEase"></param>
        /// <param name="mass"></param>
        /// <param name="maneuverability"></param>
        /// <param name="integrity"></param>
        /// <param name="defaultScale"></param>
        /// <param name="archetype"></param>
        /// <param name="attRotType"></param>
        /// <param name="name"></param>
        /// <param name="rank"></param>
        /// <param name="value"></param>
        /// <param name="id"></param>
        private Hull(GameModel gameModel, EmitterData[] emitterData, EquipNode[] equipNodes, string[] sortedAttachKeys, Dictionary<string, EntityAttachNode> entityAttachNodes, float engScale, float engVel, float aftScale, float aftVel, float turnScale, float turnVel, float maxXRot, float rotationEase, float angularVelocityRatioEase, float mass, float maneuverability, float integrity, float defaultScale, Archetype archetype, AttachedRotationType attRotType, string name, byte rank, float value, ushort id)
        {
            // The model is cloned so that scaling or moving the copy leaves the source hull's
            // model unchanged.
            Model = gameModel.Clone();
            EngineParticleScaleMod = engScale;
            EngineParticleVelocityMod = engVel;
            AfterburnerParticleScaleMod = aftScale;
            AfterburnerParticleVelocityMod = aftVel;
            TurnParticleScaleMod = turnScale;
            TurnParticleVelocityMod = turnVel;
            MaxXRotation = maxXRot;
            RotationEaseStiffness = rotationEase;
            AngularVelocityRatioEaseSpeed = angularVelocityRatioEase;
            Mass = mass;
            Maneuverability = maneuverability;
            Integrity = integrity;
            DefaultScale = defaultScale;
            Archetype = archetype;
            AttachedRotType = attRotType;
            Name = name;
            Rank = rank;
            Value = value;
            // The shared emitter data array builds fresh emitter nodes, empty stream lists and new
            // attached emitters. The copy therefore starts with no active streams even if the
            // source had some.
            ParseEmitterData(emitterData);
            SortedAttachNodeKeys = sortedAttachKeys;
            EntityAttachNodes = new Dictionary<string, EntityAttachNode>(entityAttachNodes.Count);

            byte i = 0;

            // Goes through each key/value pair. Clones the value into the dictionary.
            foreach (var key in entityAttachNodes.Keys)
            {
                EntityAttachNode en = entityAttachNodes[key];

                // Each attach node is rebuilt from the source node's LocalPosition and
                // BaseRotation plus its other settings, so the copy never shares node objects with
                // the source.
                EntityAttachNodes.Add(
                    key,
                    new EntityAttachNode(
                        en.LocalPosition, en.BaseRotation, en.BaseRadius, key,
                        en.OffsetMultiplier,
                        en.SpawnRadiusMultiplier,
                        en.DrawDepth,
                        en.Data
                        ));
                i++;
            }

            //clone equip node list
            EquipNodes = new EquipNode[equipNodes.Length];
            for (int i2 = 0; i2 < EquipNodes.Length; i2++)
            {
                // Equip nodes are cloned one by one so that capacity changes on the copy stay off
                // the source.
                EquipNodes[i2] = equipNodes[i2].Clone();
            }

            // Keeping the source ID makes GetLegacy and PrebuiltUnlocked on the copy answer for
            // the registered hull.
            ID = id;
        }

        public void Update(bool updateAttachNodes)
        {
            //Update emitter nodes
            for (int i = 0; i < EmitterNodes.Length; i++)
            {
                // Model.World is passed by ref, so each node reads the model's current world
                // matrix without a copy. Model.Scale is passed as well so the node positions
                // follow the hull's size.
                EmitterNodes[i].Update(ref Model.World, Model.Scale);
            }

            //Update special emitter nodes
            SpaceBrakeEmitter.UpdateNodeDataOnly();
            // The space-brake and origin emitters share the origin node, which the loop above has
            // already updated as the last entry of EmitterNodes.
            OriginEmitter.UpdateNodeDataOnly();

            //Update attach nodes
            if (updateAttachNodes)
            {
                // Callers pass false to skip the attach nodes when only the emitters need the new
                // transform, as ForceNewStreamSegments does.
                foreach (var key in EntityAttachNodes.Keys)
                {
                    EntityAttachNodes[key].Update(ref Model.World, Model.Scale);
                }
            }
        }


        /// <summary>
        /// Should be loaded when the engine equip is inserted
        /// </summary>
        public void InsertEngine()
        {
            // The engine brings the turn streams with it, so inserting or removing an engine
            // switches all three stream groups together.
            SetStreams(VStreamNode.Engine);
            SetStreams(VStreamNode.LeftTurn);
            SetStreams(VStreamNode.RightTurn);
        }
        /// <summary>
        /// Should be loaded when the engine equip is removed
        /// </summary>
        public void RemoveEngine()
        {
            RemoveStreams(VStreamNode.Engine);
            RemoveStreams(VStreamNode.LeftTurn);
            RemoveStreams(VStreamNode.RightTurn);
        }
        /// <summary>
        /// Should be loaded when the afterburner is inserted
        /// </summary>
        public void InsertAfterburner()
        {
            SetStreams(VStreamNode.Afterburner);
        }
        /// <summary>
        /// Should be loaded when the afterburner engine equip is removed
        /// </summary>
        public void RemoveAfterburner()
        {
            RemoveStreams(VStreamNode.Afterburner);
        }
        /// <summary>
        /// Should be loaded when the space brake equip is inserted
        /// </summary>
        public void InsertSpaceBrake(SpaceBrake spaceBrake)
        {
            // The space brake's emitters are only templates; SetSpaceBrakeEmitters adds clones of
            // them.
            SetSpaceBrakeEmitters(spaceBrake.Emitters);
        }
        /// <summary>
        /// Should be loaded when the space brake equip is removed
        /// </summary>
        public void RemoveSpaceBrake()
        {
            RemoveSpaceBrakeEmitters();
        }


        //Actions
        private void SetStreams(VStreamNode type)
        {
            // Picks the node array for the role and the archetype's stream templates from
            // HullManager. Both turn directions share TurnStreams but use their own node arrays.
            // Any other value does nothing.
            switch (type)
            {
                case VStreamNode.Engine:
                    SetStreams(EngineNodes, HullManager.EngineStreams[Archetype], type);
                    break;
                case VStreamNode.Afterburner:
                    SetStreams(AfterburnerNodes, HullManager.AfterburnerStreams[Archetype], type);
                    break;
                case VStreamNode.LeftTurn:
                    SetStreams(LeftTurnNodes, HullManager.TurnStreams[Archetype], type);
                    break;
                case VStreamNode.RightTurn:
                    SetStreams(RightTurnNodes, HullManager.TurnStreams[Archetype], type);
                    break;
                default:
                    break;
            }
        }
        private void SetStreams(EmitterNode[] nodes, VStreamEmitter[] emitters, VStreamNode type)
        {
            // Outside an active gameplay screen this adds nothing, and existing streams are not
            // cleared either.
            if (GameScreenManager.ActiveGameplayScreen != null)
            {
                // Clearing the role's streams first means inserting the same equip twice does not
                // stack duplicate emitters.
                RemoveStreams(type);
                SetEmitterNodeScalesToDefault();

                // Adds one stream emitter for each node and template pair; for example, 2 engine
                // nodes and 3 templates give 6. Each one is added with a float.MaxValue lifetime
                // and a width ratio of 0, so it lasts until RemoveStreams zeroes its lifetime.
                for (int j = 0; j < nodes.Length; j++)
                    for (int i = 0; i < emitters.Length; i++)
                        Streams[type].Add(VStreamBatch.AddEmitter(float.MaxValue, nodes[j], emitters[i]).SetWidthRatio(0));
            }
        }
        /// <summary>
        /// Resets every emitter node, including the origin node, to its base scale times the hull's
        /// DefaultScale.
        /// </summary>
        private void SetEmitterNodeScalesToDefault()
        {
            for (int i = 0; i < EmitterNodes.Length; i++)
                EmitterNodes[i].Scale = EmitterNodes[i].BaseScale * DefaultScale;
        }
        public void SetStreamTints(Color tint)
        {
            foreach (VStreamNode node in Streams.Keys)
            {
                SetStreamTints(node, tint);
            }
        }
        /// <summary>
        /// The color comes from the tint, but the alpha of each stream's start and end tints is
        /// kept. For example, a start tint with alpha 40 tinted red becomes red with alpha 40.
        /// </summary>
        private void SetStreamTints(VStreamNode node, Color tint)
        {
            for (int i = 0; i < Streams[node].Count; i++)
            {
                byte alpha = Streams[node][i].STint.A;
                Streams[node][i].STint = tint;
                Streams[node][i].STint.A = alpha;

                alpha = Streams[node][i].ETint.A;
                Streams[node][i].ETint = tint;
                Streams[node][i].ETint.A = alpha;
            }
        }
        public void SetStreamWidths(float widthRatio)
        {
            foreach (VStreamNode node in Streams.Keys)
            {
                SetStreamWidths(node, widthRatio);
            }
        }
        /// <summary>
        /// Throws if the role has no key in Streams; ParseEmitterData adds keys for all four roles.
        /// </summary>
        public void SetStreamWidths(VStreamNode node, float widthRatio)
        {
            for (int i = 0; i < Streams[node].Count; i++)
            {
                Streams[node][i].WidthRatio = widthRatio;
            }
        }
        public void ForceNewStreamSegments()
        {
            // Refreshes the emitter nodes twice, without the attach nodes, before every stream in
            // every role is flagged to begin a new segment.
            Update(false);
            Update(false);
            foreach (VStreamNode node in Streams.Keys)
            {
                for (int i = 0; i < Streams[node].Count; i++)
                {
                    Streams[node][i].ForceNewSegment = true;
                }
            }
        }

        /// <summary>
        /// Renames the hull without going through the Name setter, so LegacyName and GetKey keep
        /// the first name.
        /// </summary>
        public void ChangeName(string name)
        {
            _Name = name;
        }


        //Removers
        private void RemoveStreams()
        {
            foreach (VStreamNode node in Streams.Keys)
            {
                RemoveStreams(node);
            }
        }
        /// <summary>
        /// Each emitter's lifetime is set to zero before the hull drops its references to it, so
        /// emitters still held by the stream batch are not left with the float.MaxValue lifetime.
        /// </summary>
        private void RemoveStreams(VStreamNode node)
        {
            for (int i = 0; i < Streams[node].Count; i++)
            {
                Streams[node][i].Lifetime = 0f;
            }
            Streams[node].Clear();
        }
        /// <summary>
        /// Each template is cloned, given DefaultScale as its radius, and registered with
        /// ParticleCreator, so the particle system and this attached emitter hold the same clone.
        /// </summary>
        private void SetSpaceBrakeEmitters(List<Emitter> emitters)
        {
            for (int i = 0; i < emitters.Count; i++)
            {
                SpaceBrakeEmitter.Emitters.Add(emitters[i].Clone());
                SpaceBrakeEmitter.Emitters[i].Radius = DefaultScale;
                ParticleCreator.AddEmitter(SpaceBrakeEmitter.Emitters[i]);
            }
        }
        private void RemoveSpaceBrakeEmitters()
        {
            // Walking backwards lets RemoveAt run without shifting the entries still to be
            // removed. Each emitter is unregistered from ParticleCreator before the list lets go
            // of it.
            for (int i = SpaceBrakeEmitter.Emitters.Count - 1; i >= 0; i--)
            {
                ParticleCreator.RemoveEmitter(SpaceBrakeEmitter.Emitters[i]);
                SpaceBrakeEmitter.Emitters.RemoveAt(i);
            }
        }

        /// <summary>
        /// EmitterNodes gets one more slot than emitterData has, and that last slot holds the
        /// origin node. An empty emitterData therefore still yields a single origin node and empty
        /// role arrays.
        /// </summary>
        public void ParseEmitterData(EmitterData[] emitterData)
        {
            //Assgin emitter data reference
            EmitterData = emitterData;

            //Add emitter nodes
            EmitterNodes = new EmitterNode[emitterData.Length + 1];
            List<EmitterNode> engine = new List<EmitterNode>();
            List<EmitterNode> afterburner = new List<EmitterNode>();
            List<EmitterNode> left = new List<EmitterNode>();
            List<EmitterNode> right = new List<EmitterNode>();
            for (int i = 0; i < emitterData.Length; i++)
            {
                EmitterNodes[i] = new EmitterNode(emitterData[i].EmitterRay, emitterData[i].Scale);
                for (int j = 0; j < emitterData[i].Types.Count; j++)
                {
                    string type = emitterData[i].Types[j];
                    // Type strings match ordinally and ignore case, so "Engine" and "ENGINE" both
                    // count. A type that matches none of the four roles is ignored.
                    if (string.Compare(type, "engine", StringComparison.OrdinalIgnoreCase) == 0)
                        engine.Add(EmitterNodes[i]);
                    if (string.Compare(type, "afterburner", StringComparison.OrdinalIgnoreCase) == 0)
                        afterburner.Add(EmitterNodes[i]);
                    if (string.Compare(type, "leftTurn", StringComparison.OrdinalIgnoreCase) == 0)
                        left.Add(EmitterNodes[i]);
                    if (string.Compare(type, "rightTurn", StringComparison.OrdinalIgnoreCase) == 0)
                        right.Add(EmitterNodes[i]);
                }
            }
            // The origin node's ray starts at the model origin and points along +X at scale 1.
            EmitterNodes[EmitterNodes.Length - 1] = new EmitterNode(new Ray(Vector3.Zero, Vector3.Right), 1f); // Adds origin emitter
            OriginEmitter = new AttachedEmitter(EmitterNodes[EmitterNodes.Length - 1]); // sets origin attached emitter
            EngineNodes = engine.ToArray();
            AfterburnerNodes = afterburner.ToArray();
            LeftTurnNodes = left.ToArray();
            RightTurnNodes = right.ToArray();

            //Add streams
            Streams = new Dictionary<VStreamNode, List<VStreamEmitter>>(VStreamNodeEqualityComparer.Default);
            Streams.Add(VStreamNode.Engine, new List<VStreamEmitter>(EngineNodes.Length));
            Streams.Add(VStreamNode.Afterburner, new List<VStreamEmitter>(AfterburnerNodes.Length));
            Streams.Add(VStreamNode.LeftTurn, new List<VStreamEmitter>(LeftTurnNodes.Length));
            Streams.Add(VStreamNode.RightTurn, new List<VStreamEmitter>(RightTurnNodes.Length));

            //Add special emitters
            SpaceBrakeEmitter = new AttachedEmitter(EmitterNodes[EmitterNodes.Length - 1]);
        }

        /// <summary>
        /// Value is the sum of each equip node's capacity times the value for its ID; for example,
        /// capacities 2 and 1 with values 10 and 5 give 25.
        /// </summary>
        private void CalculateValue()
        {
            Value = 0;
            for (int i = 0; i < EquipNodes.Length; i++)
                Value += EquipNodes[i].Capacity * EquipTypeManager.EquipNodeValues[(int)EquipNodes[i].ID];
        }

        /// <summary>
        /// Initialize the Entity Attach Nodes from save data
        /// </summary>
        /// <param name="attachNodeData"></param>
        private void ParseAttachNodeData(AttachNode[] attachNodeData)
        {
            // Attach nodes are built from the loaded AttachNode entries, with each entry's Name
            // used as the key.
            EntityAttachNodes = new Dictionary<string, EntityAttachNode>(attachNodeData.Length);

            for (int i = 0; i < attachNodeData.Length; i++)
                EntityAttachNodes.Add(attachNodeData[i].Name, new EntityAttachNode(attachNodeData[i].Position, attachNodeData[i].Rotation, attachNodeData[i].Radius, attachNodeData[i].Name, attachNodeData[i].OffsetMultiplier, attachNodeData[i].SpawnRadiusMultiplier, attachNodeData[i].DrawDepth, attachNodeData[i].Data));
        }

        /// <summary>
        /// Scales the translation in the original transforms matrix
        /// </summary>
        public void ScaleOriginalTransformTranslationsByDefaultScale()
        {
            // M41 to M43 are the translation row of an XNA matrix, so only the positions scale and
            // rotation stays as it is. Each call multiplies them again.
            for (int i = 0; i < Model.OriginalTransforms.Length; i++)
            {
                Model.OriginalTransforms[i].M41 *= DefaultScale;
                Model.OriginalTransforms[i].M42 *= DefaultScale;
                Model.OriginalTransforms[i].M43 *= DefaultScale;
            }
        }

        public string GetLegacy()
        {
            // Looks up the registered hull by ID, so a clone returns the legacy name of the hull
            // it came from.
            return HullManager.Hulls[ID].LegacyName;
        }

        public bool PrebuiltUnlocked()
        {
            // The answer depends only on whether HullManager lists this ID as an unlocked
            // prebuilt.
            return HullManager.GetUnlockedPrebuiltIds().Contains(ID);
        }

        public bool HasEquipSlot(EquipType equipSlot)
        {
            // True when at least one equip node accepts this type with a capacity above zero.
            return GetEquipSlotCapacity(equipSlot) > 0;
        }

        public int GetEquipSlotCapacity(EquipType equipSlot)
        {
            int capacity = 0;
            // Adds up the capacity of every node that accepts the type; for example, two accepting
            // nodes with capacities 1 and 2 give 3.
            for (int i = 0; i < EquipNodes.Length; ++i)
                if (EquipNodes[i].GetEquipTypes().ContainsGL(equipSlot, EquipTypeEqualityComparer.Default))
                    capacity += EquipNodes[i].Capacity;
            return capacity;
        }

        /// <summary>
        /// Create another hull without any references shared between the two
        /// </summary>
        /// <returns></returns>
        public Hull Clone()
        {
            // The private constructor sets Name, which also fills _LegacyName with the current
            // name.
            Hull clone = new Hull(Model, EmitterData, EquipNodes, SortedAttachNodeKeys, EntityAttachNodes, EngineParticleScaleMod, EngineParticleVelocityMod, AfterburnerParticleScaleMod, AfterburnerParticleVelocityMod, TurnParticleScaleMod, TurnParticleVelocityMod, MaxXRotation, RotationEaseStiffness, AngularVelocityRatioEaseSpeed, Mass, Maneuverability, Integrity, DefaultScale, Archetype, AttachedRotType, Name, Rank, Value, ID);
            // This replaces that with the source's legacy name, which differs from Name after a
            // ChangeName.
            clone._LegacyName = _LegacyName;
            return clone;
        }

        public float Scale
        {
            get { return Model.Scale; }
            set { Model.Scale = value; }
        }

        public float WeightedValue
        {
            // Normalizes the equip-based value by the archetype's ratio from HullManager.
            get { return Value / HullManager.ValueRatiosByArchetype[this.Archetype]; }
        }

        #region IDable
        public ushort GetID()
        {
            return this.ID;
        }

        public string GetKey()
        {
            // The key is LegacyName rather than Name, so it stays the same when ChangeName renames
            // the hull.
            return this.LegacyName;
        }

        public bool IsUnlocked()
        {
            return Unlocked;
        }

        public bool IsOwned()
        {
            return Owned;
        }

        public void SetUnlocked(bool unlocked)
        {
            this.Unlocked = unlocked;
        }

        public void SetOwned(bool owned)
        {
            this.Owned = owned;
        }
        #endregion
    }
}
