/*
 * Rebuilds a chart graph from its chart model. Deserialize clears the target graph, creates
 * vertices from the chart's ends, and then adds directed or undirected edges, resolving their ends
 * through the end-to-vertex map from the first step. Property handlers are matched to palette
 * attribute classes by name and compatible type when they are registered. SetVertexAttributes and
 * SetEdgeAttributes then copy attribute values, defaults or the item's DateTime onto items.
 * LayoutVertexAction sorts ends into add, avoid or ignore, and CountSameEndLinks measures runs of
 * links between the same ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.Internal.Collections;
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Serialization;

namespace i2.Notebook.NuGraphJ.Charts
{
    public sealed partial class ChartDeserializer<TGraph, TVertex, TEdge>
        where TGraph : IChartGraph<TVertex, TEdge>, IMutableGraph<TVertex, TEdge>
        where TVertex : IChartVertex
        where TEdge : IChartEdge<TVertex>
    {
        /// <summary>
        /// Outcome of LayoutVertexAction for one end: add it, treat it as an avoid item, or ignore
        /// it.
        /// </summary>
        private enum VertexAction { Add, Avoid, Ignore };

        private readonly IChartModel                    mChartModel;
        private readonly bool                           mLayoutRules;
        private readonly List<EndModel>                 mAvoidItems;
        private readonly ChartVertexFactory<TVertex>    mVertexFactory;
        private readonly ChartEdgeFactory<TVertex,TEdge>    mEdgeFactory;
        /// <summary>
        /// These four lists form two parallel pairs: entry j of a class list is the palette
        /// attribute class matched to handler j of the same kind, or null when no compatible class
        /// was found.
        /// </summary>
        private readonly List<PropertyHandler<TVertex>>     mVertexAttributeHandlers;
        private readonly List<AttributeClassModel>          mVertexAttributeClasses;
        private readonly List<PropertyHandler<TEdge>>       mEdgeAttributeHandlers;
        private readonly List<AttributeClassModel>          mEdgeAttributeClasses;

        public TGraph VisitedGraph { get; private set; }

        public IChartModel ChartModel
        {
            get { return mChartModel; }
        }

        public bool LayoutRules { get { return mLayoutRules; } }

        public List<EndModel> AvoidItems
        {
            get { return mAvoidItems; }
        }

        /// <summary>
        /// Gets or sets whether graph vertices and edges missing a property from the graph attribute schema are deserialized without an exception
        /// and have a zero/empty value. The default value is true.
        /// </summary>
        public bool DeserializeMissingPropertiesAsDefault { get; set; }

        /// <summary>
        /// Gets or sets whether directed graph deserialization takes the direction of the link ends into account when
        /// selecting the tail and head vertices. The default value is false.
        /// </summary>
        public bool CreateDirectedReversalEdges { get; set; }

        /// <summary>
        /// Same as the four-argument constructor with layoutRules false.
        /// </summary>
        public ChartDeserializer(TGraph visitedGraph, ChartVertexFactory<TVertex> vertexFactory, ChartEdgeFactory<TVertex,TEdge> edgeFactory)
            : this(visitedGraph, false, vertexFactory, edgeFactory)
        {
        }

        public ChartDeserializer(TGraph visitedGraph, bool layoutRules, ChartVertexFactory<TVertex> vertexFactory, ChartEdgeFactory<TVertex,TEdge> edgeFactory)
        {
            VisitedGraph = visitedGraph;
            mChartModel = visitedGraph.ChartModel;
            mLayoutRules = layoutRules;
            mAvoidItems = new List<EndModel>();
            CreateDirectedReversalEdges = false;
            mVertexFactory = vertexFactory;
            mEdgeFactory = edgeFactory;
            DeserializeMissingPropertiesAsDefault = true;
            mVertexAttributeHandlers = new List<PropertyHandler<TVertex>>();
            mVertexAttributeClasses = new List<AttributeClassModel>();
            mEdgeAttributeHandlers = new List<PropertyHandler<TEdge>>();
            mEdgeAttributeClasses = new List<AttributeClassModel>();
        }

        public void AddVertexAttributeHandler(PropertyHandler<TVertex> handler)
        {
            AddOrReplacePropertyHandler(handler, mVertexAttributeHandlers, mVertexAttributeClasses);
        }

        public void AddEdgeAttributeHandler(PropertyHandler<TEdge> handler)
        {
            AddOrReplacePropertyHandler(handler, mEdgeAttributeHandlers, mEdgeAttributeClasses);
        }

        /// <summary>
        /// Keeps each handler at the same index as its attribute class: a new name appends to both
        /// lists, and an existing name is replaced in place at the same index in both. Example:
        /// with handlers [Size, Weight], adding another Weight handler overwrites index 1 of each
        /// list and leaves Size at 0. The class is looked up once here, so it reflects the palette
        /// at registration time.
        /// </summary>
        private void AddOrReplacePropertyHandler<T>(PropertyHandler<T> handler, List<PropertyHandler<T>> handlers, List<AttributeClassModel> attributeClasses)
        {
            AttributeClassModel attClassModel = FindAttributeClass(handler.Name, handler.ValueType);

            int index = handlers.FindIndex(x => x.Name == handler.Name);
            if (index == -1)
            {
                handlers.Add(handler);
                attributeClasses.Add(attClassModel);
            }
            else
            {
                handlers.RemoveAt(index);
                handlers.Insert(index, handler);
                attributeClasses.RemoveAt(index);
                attributeClasses.Insert(index, attClassModel);
            }
        }

        /// <summary>
        /// Clearing first makes repeated calls rebuild the graph from the chart instead of adding
        /// to it. Vertices must exist before edges, because edge creation takes its tail and head
        /// vertices from the map.
        /// </summary>
        public void Deserialize()
        {
            // Remove all elements already in the graph.
            TGraph graph = VisitedGraph;
            graph.Clear();

            // Begin by adding the vertices to the graph, storing a relationship between the LinkEnd models and graph vertices
            // created from them. This will be used later on when the graph edges are being created.
            var endModelToVertexMap = CreateVertices();

            // Add each edge to the graph together with its tail and head vertices.
            if (VisitedGraph.IsDirected)
                CreateDirectedEdges(endModelToVertexMap);
            else
                CreateUndirectedEdges(endModelToVertexMap);
        }

        /// <summary>
        /// Walks the handlers in registration order. A handler with a matched class gets the raw
        /// value of the end's instance of that class. If the end has no such instance, the handler
        /// gets its default only when DeserializeMissingPropertiesAsDefault is set, and is left
        /// alone otherwise.
        /// </summary>
        private void SetVertexAttributes(TVertex v)
        {
            for (int j = 0; j < mVertexAttributeHandlers.Count; ++j)
            {
                AttributeClassModel attClassModel = mVertexAttributeClasses[j];
                if (attClassModel != null)
                {
                    var propertyHandler = mVertexAttributeHandlers[j];
                    AttributeInstanceModel attInstModel;
                    if (TryGetAttributeInstance(attClassModel, v.ChartEndModel.AttributeInstances, out attInstModel))
                        propertyHandler.SetRawValue(v, attInstModel.Value);
                    else if (DeserializeMissingPropertiesAsDefault)
                        propertyHandler.SetDefaultValue(v);
                }
                else
                {
                    // With no compatible palette class, only a handler named "@DateTime" gets a
                    // value, taken from the end's own DateTime; any other such handler is skipped.
                    var propertyHandler = mVertexAttributeHandlers[j];
                    if (propertyHandler.Name == "@DateTime")
                        propertyHandler.SetRawValue(v, v.ChartEndModel.DateTime);
                }
            }
        }

        /// <summary>
        /// Same rules as SetVertexAttributes, reading instances and DateTime from the edge's link
        /// model instead of an end.
        /// </summary>
        private void SetEdgeAttributes(TEdge e)
        {
            for (int j = 0; j < mEdgeAttributeHandlers.Count; ++j)
            {
                AttributeClassModel attClassModel = mEdgeAttributeClasses[j];
                if (attClassModel != null)
                {
                    PropertyHandler<TEdge> attHandler = mEdgeAttributeHandlers[j];
                    AttributeInstanceModel attInstModel;
                    if (TryGetAttributeInstance(attClassModel, e.ChartLinkModel.AttributeInstances, out attInstModel))
                        attHandler.SetRawValue(e, attInstModel.Value);
                    else if (DeserializeMissingPropertiesAsDefault)
                        attHandler.SetDefaultValue(e);
                }
                else
                {
                    var propertyHandler = mEdgeAttributeHandlers[j];
                    if (propertyHandler.Name == "@DateTime")
                        propertyHandler.SetRawValue(e, e.ChartLinkModel.DateTime);
                }
            }
        }

        /// <summary>
        /// The checks run in this order, and the order decides ties. Hidden ends are ignored. An
        /// end drawn as EllipseAvoid, or joined by a visible link to a visible EllipseAvoid end, is
        /// an avoid item. Otherwise ordered ends are ignored and the rest are added. Example: an
        /// ordered, visible end linked to a visible avoid end returns Avoid, not Ignore.
        /// </summary>
        private VertexAction LayoutVertexAction(EndModel endModel)
        {
            if (!endModel.IsVisible)
                return VertexAction.Ignore;
            if (endModel.Representation == Representation.EllipseAvoid)
                return VertexAction.Avoid;
            foreach (LinkModel link in endModel.Links)
            {
                if (link.IsVisible)
                {
                    // The end is compared with EndA using ==, and the link's other end is taken as
                    // the neighbour.
                    EndModel otherEnd = (endModel == link.EndA) ? link.EndB : link.EndA;
                    if (otherEnd.IsVisible && otherEnd.Representation == Representation.EllipseAvoid)
                        return VertexAction.Avoid;
                }
            }
            if (endModel.IsOrdered)
                return VertexAction.Ignore;
            return VertexAction.Add;
        }

        /// <summary>
        /// Counts the run of links starting at index k that share the same EndA and EndB objects as
        /// links[k], including links[k] itself. Example: if links 3, 4 and 5 share ends and 6
        /// differs, CountSameEndLinks(3) returns 3. The count only covers adjacent links, so links must be
        /// grouped by end pair.
        /// </summary>
        private int CountSameEndLinks(int k, List<LinkModel> links)
        {
            LinkModel firstLink = links[k];
            for (int j = k + 1; j < links.Count; ++j)
            {
                LinkModel link = links[j];
                if (link.EndA != firstLink.EndA || link.EndB != firstLink.EndB)
                    return j - k;
            }
            // Reached when the run lasts to the end of the list; with 5 links and k = 3, this
            // gives 2.
            return links.Count - k;
        }

        private bool TryGetAttributeInstance(AttributeClassModel attClassModel, AttributeInstanceReferenceCollection instModels, out AttributeInstanceModel instModel)
        {
            // Only the first instance of the class counts; any later instance of the same class on
            // the item is ignored.
            instModel = instModels.FindFirst(x => x.AttributeClass == attClassModel);
            return instModel != null;
        }

        private AttributeClassModel FindAttributeClass(string propName, PropertyType propType)
        {
            // Takes the first palette class with this name. If its value type does not match, the
            // handler gets null, even if another class of that name would match.
            AttributeClassModel attClassModel = mChartModel.Palette.AttributeClasses.FindFirst(x => x.Name == propName);
            if (attClassModel != null && !CompatibleTypes(propType, attClassModel.ValueType))
                attClassModel = null;
            return attClassModel;
        }

        /// <summary>
        /// Integer and Real properties both match only double attribute classes, Boolean matches
        /// bool and String matches string; any other property type matches nothing.
        /// </summary>
        private bool CompatibleTypes(PropertyType propType, Type attType)
        {
            bool compatType = false;
            switch (propType)
            {
                case PropertyType.Integer:
                    compatType = attType == typeof(double);
                    break;
                case PropertyType.Real:
                    compatType = attType == typeof(double);
                    break;
                case PropertyType.Boolean:
                    compatType = attType == typeof(bool);
                    break;
                case PropertyType.String:
                    compatType = attType == typeof(string);
                    break;
            }
            return compatType;
        }
    }
}
