/*
 * Fills a chart-backed graph from its chart model. Deserialize clears the graph, maps end models
 * to vertices, and then builds directed or undirected edges according to the graph's IsDirected.
 * Registered property handlers sit in lists that run in parallel with the palette attribute
 * classes they resolve to, so one index finds both a handler and its class. For each vertex or
 * edge, a handler gets the matching attribute value or its default. A handler with no class that
 * is named "@DateTime" gets the item's DateTime instead. LayoutVertexAction sorts end models into
 * add, avoid or ignore.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.Internal.Collections;
using i2.Notebook.Internal.Models;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Serialization;

namespace i2.Notebook.NuGraph.Charts
{
	public sealed partial class ChartDeserializer<TGraph, TVertex, TEdge>
		where TGraph : IChartGraph<TVertex, TEdge>, IMutableGraph<TVertex, TEdge>
		where TVertex : IChartVertex where TEdge : IChartEdge<TVertex> 
	{
		/// <summary>
		/// Result of LayoutVertexAction for one end model: take part in layout, be avoided, or be
		/// left out.
		/// </summary>
		private enum VertexAction
		{
			Add,
			Avoid,
			Ignore,
		}

        private readonly IChartModel mChartModel;
		private readonly bool mLayoutRules;
        /// <summary>
        /// Created empty by the constructor and handed out through AvoidItems.
        /// </summary>
        private readonly List<EndModel> mAvoidItems;

		private readonly ChartVertexFactory<TVertex> mVertexFactory;
		private readonly ChartEdgeFactory<TVertex, TEdge> mEdgeFactory;

		/// <summary>
		/// Index i in a handler list matches index i in its attribute-class list. The class entry
		/// is null when the palette has no class with that name and a compatible type.
		/// </summary>
		private readonly List<PropertyHandler<TVertex>> mVertexPropertyHandlers;
		private readonly List<AttributeClassModel> mVertexAttributeClasses;

		private readonly List<PropertyHandler<TEdge>> mEdgePropertyHandlers;
		private readonly List<AttributeClassModel> mEdgeAttributeClasses;

		public TGraph VisitedGraph
		{
			get;
			private set;
		}

        public IChartModel ChartModel
        {
            get
            {
                return mChartModel;
            }
        }

		public bool LayoutRules
		{
			get
			{
				return mLayoutRules;
			}
		}

		public List<EndModel> AvoidItems
		{
			get
			{
				return mAvoidItems;
			}
		}

        public bool DeserializeMissingPropertiesAsDefault { get; set; }

        public bool CreateDirectedReversalEdges { get; set; }

		public ChartDeserializer(TGraph visitedGraph,
			ChartVertexFactory<TVertex> vertexFactory,
			ChartEdgeFactory<TVertex, TEdge> edgeFactory)
			: this(visitedGraph, false, vertexFactory, edgeFactory)
		{
		}

		public ChartDeserializer(TGraph visitedGraph, bool layoutRules,
			ChartVertexFactory<TVertex> vertexFactory,
			ChartEdgeFactory<TVertex, TEdge> edgeFactory)
		{
            this.VisitedGraph = visitedGraph;
            // The model is taken from the graph itself, so the graph and the deserializer read the
            // same chart model.
            this.mChartModel = visitedGraph.ChartModel;
			this.mLayoutRules = layoutRules;
            this.mAvoidItems = new List<EndModel>();

            // Defaults: reversal edges are off, and DeserializeMissingPropertiesAsDefault is
            // switched on below.
            this.CreateDirectedReversalEdges = false;
            this.mVertexFactory = vertexFactory;
			this.mEdgeFactory = edgeFactory;

			this.DeserializeMissingPropertiesAsDefault = true;
			this.mVertexPropertyHandlers = new List<PropertyHandler<TVertex>>();
			this.mVertexAttributeClasses = new List<AttributeClassModel>();

			this.mEdgePropertyHandlers = new List<PropertyHandler<TEdge>>();
			this.mEdgeAttributeClasses = new List<AttributeClassModel>();
		}

		public void AddPropertyHandler(PropertyHandler<TVertex> handler)
		{
			AddOrReplacePropertyHandler<TVertex>(handler, mVertexPropertyHandlers, mVertexAttributeClasses);
		}

		public void AddPropertyHandler(PropertyHandler<TEdge> handler)
		{
			AddOrReplacePropertyHandler<TEdge>(handler, mEdgePropertyHandlers, mEdgeAttributeClasses);
		}

		private void AddOrReplacePropertyHandler<T>(PropertyHandler<T> handler, List<PropertyHandler<T>> handlers, List<AttributeClassModel> attributeClasses)
		{
			// The class is resolved once, at registration, and the result is stored with the
			// handler.
			var ac = FindAttributeClass(handler.Name, handler.ValueType);

			// Handlers match by name. A second handler with an existing name replaces the first in
			// the same slot, and its class is refreshed too, so both lists stay aligned. For
			// example, [A,B] plus a new B gives [A,B'].
			var i = handlers.FindIndex(x => x.Name == handler.Name);
			if (i == -1)
			{
				handlers.Add(handler);
				attributeClasses.Add(ac);
			}
			else
			{
				handlers.RemoveAt(i);
				handlers.Insert(i, handler);

				attributeClasses.RemoveAt(i);
				attributeClasses.Insert(i, ac);
			}
		}

		public void Deserialize()
		{
			// The graph is cleared first, so a repeated call rebuilds it rather than adding to it.
			this.VisitedGraph.Clear();

			// Edges are built only after every vertex exists, and they use this map from end model
			// to vertex.
			Dictionary<EndModel, TVertex> vertices = CreateVertices();

			if (VisitedGraph.IsDirected)
			{
				CreateDirectedEdges(vertices);
			}
			else
			{
				CreateUndirectedEdges(vertices);
			}
		}

		private void SetVertexProperties(TVertex v)
		{
			//set properties
			for (int i = 0; i < mVertexPropertyHandlers.Count; ++i)
			{
				var ac = mVertexAttributeClasses[i];
				// With no resolved class, only a handler named "@DateTime" gets a value, taken
				// from the end's DateTime. Other handlers leave the vertex unchanged.
				if (ac != null)
				{
                    var handler = mVertexPropertyHandlers[i];
					AttributeInstanceModel ai;
					// When the end has no instance of the class, the handler default is set only
					// if DeserializeMissingPropertiesAsDefault is true. Otherwise the property is
					// left as it is.
					if (TryGetAttributeInstance(ac, v.ChartEndModel.AttributeInstances, out ai))
					{
						handler.SetRawValue(v, ai.Value);
					}
					else if (DeserializeMissingPropertiesAsDefault)
					{
						handler.SetDefaultValue(v);
					}
				}
				else
				{
                    var handler = mVertexPropertyHandlers[i];
					if (handler.Name == "@DateTime")
					{
						handler.SetRawValue(v, v.ChartEndModel.DateTime);
					}
				}
			}
		}

		/// <summary>
		/// Follows the same rules as SetVertexProperties, but reads the link model's attribute
		/// instances and DateTime.
		/// </summary>
		private void SetEdgeProperties(TEdge e)
		{
			//set properties
			for (int i = 0; i < mEdgePropertyHandlers.Count; ++i)
			{
				var ac = mEdgeAttributeClasses[i];
				if (ac != null)
				{
					var handler = mEdgePropertyHandlers[i];
					AttributeInstanceModel ai;
					if (TryGetAttributeInstance(ac, e.ChartLinkModel.AttributeInstances, out ai))
					{
						handler.SetRawValue(e, ai.Value);
					}
					else if (DeserializeMissingPropertiesAsDefault)
					{
						handler.SetDefaultValue(e);
					}
				}
				else
				{
					var handler = mEdgePropertyHandlers[i];
					if (handler.Name == "@DateTime")
					{
						handler.SetRawValue(e, e.ChartLinkModel.DateTime);
					}
				}
			}
		}

		/// <summary>
		/// Checks run in this order. A hidden end is ignored. A Label end, or an end with a visible
		/// link to a visible Label end, is avoided. An ordered end is ignored, and every other end
		/// is added. For example, a visible ordered end linked to a visible Label is avoided, not
		/// ignored, because the link check comes first.
		/// </summary>
		private VertexAction LayoutVertexAction(EndModel endModel)
		{
			if (!endModel.IsVisible)
			{
				return VertexAction.Ignore;
			}

			if (endModel.Representation == Representation.Label)
			{
				 return VertexAction.Avoid;
			}

            foreach (LinkModel link in endModel.Links)
			{
				if (link.IsVisible)
				{
					// Picks the end on the far side of the link from endModel.
					var otherEnd = endModel == link.EndA ? link.EndB : link.EndA;
					if (otherEnd.IsVisible && otherEnd.Representation == Representation.Label)
					{
						return VertexAction.Avoid;
					}
				}
			}

			if (endModel.IsOrdered)
			{
				return VertexAction.Ignore;
			}

			return VertexAction.Add;
		}

		/// <summary>
		/// Counts the adjacent links, starting at k, that share the EndA and EndB of links[k], and
		/// stops at the first that differs. k must be a valid index. For ends (A,B),(A,B),(A,C),
		/// k=0 gives 2, and k=2 gives 3-2=1.
		/// </summary>
		private int CountSameEndLinks(int k, List<LinkModel> links)
		{
			var first = links[k];
			for (var n = k + 1; n < links.Count; ++n)
			{
				var current = links[n];
				if (current.EndA != first.EndA || current.EndB != first.EndB)
				{
					return n - k;
				}
			}
			return links.Count - k;
		}

		private bool TryGetAttributeInstance(AttributeClassModel attClassModel, AttributeInstanceReferenceCollection instModels, out AttributeInstanceModel instModel)
		{
			// Classes are compared with ==, and only the first matching instance is used. A null
			// result means the item has no instance of that class.
			instModel = instModels.FindFirst(x => x.AttributeClass == attClassModel);
			return instModel != null;
		}

		private AttributeClassModel FindAttributeClass(string propName, PropertyType propType)
		{
			// A class whose name matches but whose value type does not suit the property type
			// counts as absent and gives null.
			var ac = ChartModel.Palette.AttributeClasses.FindFirst(x => x.Name == propName);
			if (ac != null && !CompatibleTypes(propType, ac.ValueType))
			{
				ac = null;
			}
			return ac;
		}

		/// <summary>
		/// Double and Integer properties both match only double-valued classes. Boolean matches
		/// bool, String matches string, and any other property type matches nothing.
		/// </summary>
		private bool CompatibleTypes(PropertyType propType, Type attType)
		{
			bool result = false;
			switch (propType)
			{
				case PropertyType.Double:
					result = attType == typeof(double);
					break;
				case PropertyType.Integer:
					result = attType == typeof(double);
					break;
				case PropertyType.Boolean:
					result = attType == typeof(bool);
					break;
				case PropertyType.String:
					result = attType == typeof(string);
					break;
			}

			return result;
		}
	}
}
