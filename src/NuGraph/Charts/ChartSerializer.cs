/*
 * Builds chart items from a graph. Serialize creates one icon per vertex from its identity string,
 * then passes the vertex-to-icon map to CreateChartLinks. Property handlers must be registered
 * beforehand. Each handler is paired by list index with the chart's attribute class of the same
 * name, and that class is looked up once, at registration. Handler values are copied onto icons or
 * links as attribute values. A handler with no compatible class is used only when it is named
 * "@DateTime", and then it sets the item's DateTime. Redraw is suspended for the whole build and
 * is resumed even if creation throws.
 */
using System;
using System.Collections.Generic;

using Interop.i2NotebookData;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Serialization;

namespace i2.Notebook.NuGraph.Charts {
	public sealed partial class ChartSerializer<
		TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>,
				       IEdgeListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex> {

		readonly VertexIdentity<TVertex> mVertexIdentities;
		readonly EdgeIdentity<TVertex, TEdge> mEdgeIdentities;

		/// <summary>
		/// The handler lists and the attribute class lists are filled together, so index i in one
		/// matches index i in the other. A null class marks a handler that has no usable attribute.
		/// </summary>
		readonly List<PropertyHandler<TVertex>> mVertexPropertyHandlers;
		readonly List<LNAttributeClass> mVertexAttributeClasses;

		readonly List<PropertyHandler<TEdge>> mEdgePropertyHandlers;
		readonly List<LNAttributeClass> mEdgeAttributeClasses;

		public TGraph VisitedGraph { get; private set; }
		
		public LNChart Chart { get; private set; }

		public bool ShowLinkLabels { get; set; }

		public bool SerializeMissingPropertiesAsDefault { get; set; }

		public ChartSerializer(
			TGraph visitedGraph,
			VertexIdentity<TVertex> vertexIdentities,
			EdgeIdentity<TVertex, TEdge> edgeIdentities,
			LNChart chart) {

			this.VisitedGraph = visitedGraph;
			this.Chart = chart;
			this.ShowLinkLabels = false;

			this.mVertexIdentities = vertexIdentities;
			this.mEdgeIdentities = edgeIdentities;

			this.SerializeMissingPropertiesAsDefault = true;

			this.mVertexPropertyHandlers = new List<PropertyHandler<TVertex>>();
			this.mVertexAttributeClasses = new List<LNAttributeClass>();

			this.mEdgePropertyHandlers = new List<PropertyHandler<TEdge>>();
			this.mEdgeAttributeClasses = new List<LNAttributeClass>();
		}

		public void AddPropertyHandler(PropertyHandler<TVertex> handler) {
			mVertexPropertyHandlers.Add(handler);
			LNAttributeClass attributeClass = 
				FindAttributeClass(handler.Name, handler.ValueType);
			mVertexAttributeClasses.Add(attributeClass);
		}

		public void AddPropertyHandler(PropertyHandler<TEdge> handler) {
			mEdgePropertyHandlers.Add(handler);
			LNAttributeClass attributeClass = 
				FindAttributeClass(handler.Name, handler.ValueType);
			mEdgeAttributeClasses.Add(attributeClass);
		}


		LNAttributeClass FindAttributeClass(string propName, PropertyType propType) {
			LNAttributeClass cls = Chart.AttributeClasses.Find(propName);
			// A class with the same name but the wrong type is treated as absent and gives null,
			// for example a String property against a Number attribute.
			if (cls != null && !CompatibleTypes(propType, cls.Type)) {
				cls = null;
			}
			return cls;
		}


		/// <summary>
		/// Only the listed pairs count as compatible, and any other property type is incompatible.
		/// </summary>
		bool CompatibleTypes(PropertyType propType, AttributeType attType) {
			bool compatible = false;
			switch (propType) {
				case PropertyType.String:
					compatible = attType == AttributeType.Text;
					break;
				case PropertyType.Double:
					compatible = attType == AttributeType.Number;
					break;
				case PropertyType.Int32:
					compatible = attType == AttributeType.Number;
					break;
				case PropertyType.DateTime:
					compatible = attType == AttributeType.Time;
					break;
			}
			return compatible;
		}

		public void Serialize() {
			// An empty graph returns before redraw is suspended, and the chart is left unchanged.
			if (VisitedGraph.VertexCount == 0) {
				return;
			}
			Chart.SuspendRedraw();
			try {
				// The map from vertices to icons built here is what link creation works from, so
				// ends are created first.
				PropertyMap<TVertex, LNEnd> chartEnds = CreateChartEnds();
				CreateChartLinks(chartEnds);
			}
			finally {
				Chart.ResumeRedraw();
			}
		}

		PropertyMap<TVertex, LNEnd> CreateChartEnds() {
			TGraph graph = this.VisitedGraph;
			// The capacity is VertexCount because each vertex gets exactly one entry.
			PropertyMap<TVertex, LNEnd> result =
				new PropertyMap<TVertex, LNEnd>(
					graph.VertexCount);

			foreach (TVertex v in graph.Vertices) {
				string idString = this.mVertexIdentities(v);
				// Each icon is created at 0,0 in the chart's current icon style, with the identity
				// string passed for both text arguments.
				LNEnd end = Chart.CreateIcon(Chart.CurrentIconStyle, 0, 0, idString, idString);
				result.Add(v, end);
				AddChartEndAttributes(v, end);
			}
			return result;
		}

		void AddChartEndAttributes(TVertex v, LNEnd chartEnd) {
			for(int i = 0; i < mVertexPropertyHandlers.Count; i++) {
				LNAttributeClass cls = mVertexAttributeClasses[i];
				if (cls != null) {
					PropertyHandler<TVertex> handler = mVertexPropertyHandlers[i];
					object propValue = null;
					// A missing property gives the handler's default for its type. With
					// SerializeMissingPropertiesAsDefault, that default is written to the
					// attribute.
					bool exists = handler.TryGetRawValue(v, ref propValue);

					// With the default setting on, every vertex gets a value for every matched
					// class, whether or not it has the property.
					if (exists || this.SerializeMissingPropertiesAsDefault) {
						chartEnd.set_AttributeValue(cls, propValue);
					}
				}
				else {
					PropertyHandler<TVertex> handler = mVertexPropertyHandlers[i];
					// When no attribute class matched, only a handler named exactly "@DateTime" is
					// used, and all other unmatched handlers are skipped.
					if(handler.Name == "@DateTime") {
						object propValue = null;
						bool exists = handler.TryGetRawValue(v, ref propValue);

						if (exists || this.SerializeMissingPropertiesAsDefault) {
							// Unboxing requires a boxed DateTime. A missing value written as
							// default arrives here as DateTime.MinValue.
							System.DateTime dt = (System.DateTime) propValue;
							chartEnd.DateTime = dt;
						}
					}
				}
			}
		}

		void AddChartLinkAttributes(TEdge e, LNLink chartLink) {
			for(int i = 0; i < mEdgePropertyHandlers.Count; i++) {
				LNAttributeClass cls = mEdgeAttributeClasses[i];
				// The rules are the same as for vertices: matched handlers write attribute values,
				// and an unmatched "@DateTime" handler sets the link's DateTime.
				if (cls != null) {
					PropertyHandler<TEdge> handler = mEdgePropertyHandlers[i];
					object propValue = null;
					bool exists = handler.TryGetRawValue(e, ref propValue);

					if (exists || this.SerializeMissingPropertiesAsDefault) {
						chartLink.set_AttributeValue(cls, propValue);
					}
				}
				else {
					PropertyHandler<TEdge> handler = mEdgePropertyHandlers[i];
					if(handler.Name == "@DateTime") {
						object propValue = null;
						bool exists = handler.TryGetRawValue(e, ref propValue);

						if (exists || this.SerializeMissingPropertiesAsDefault) {
							System.DateTime dt = (System.DateTime) propValue;
							chartLink.DateTime = dt;
						}
					}
				}
			}
		}
	}
}
