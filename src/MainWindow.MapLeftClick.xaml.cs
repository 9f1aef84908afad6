using GMap.NET;
using GMap.NET.WindowsPresentation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Drone_Mission_Factory.MVVM.ViewModel;
using Drone_Mission_Factory.MVVM.Model;

namespace Drone_Mission_Factory
{
	public partial class MainWindow : Window
	{
		private void mapView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			MainViewModel vm = (MainViewModel)DataContext;
			base.OnMouseMove(e);
			Point mousePosition = Mouse.GetPosition(mapView);
			// newlat and newlng are used again when the Control-click point is built below.
			double newlng = mapView.FromLocalToLatLng((int)mousePosition.X, (int)mousePosition.Y).Lng;
			double newlat = mapView.FromLocalToLatLng((int)mousePosition.X, (int)mousePosition.Y).Lat;

			PointLatLng localPoint = mapView.FromLocalToLatLng((int)mousePosition.X, (int)mousePosition.Y);

			bool markerSelected = false;
			GMapMarker locatedItem = isOverMarker();

			if (_CurrentOperatingMode == "Create500MetreBlock")
			{
				GMapPolygon rectangularShape = GiveMeAPolygon(new List<PointLatLng>());

				PointLatLng point1 = new PointLatLng();
				PointLatLng point2 = new PointLatLng();
				PointLatLng point3 = new PointLatLng();
				PointLatLng point4 = new PointLatLng();

				point1.Lat = localPoint.Lat;
				point1.Lng = localPoint.Lng;
				point1.PolygonID = rectangularShape.PolygonID;
				var coordinateCalculator = new CoordinateCalculator(6371); //Defines coordinates calculator as starting at a desired point.
				(double eastLat, double eastLng) = coordinateCalculator.CalculateCoordinate(localPoint.Lat, localPoint.Lng, "E", 0.5);
				point2.Lat = eastLat;
				point2.Lng = eastLng;
				point2.PolygonID = rectangularShape.PolygonID;
				(double southLat, double southLng) = coordinateCalculator.CalculateCoordinate(localPoint.Lat, localPoint.Lng, "S", 0.5);
				point3.Lat = southLat;
				point3.Lng = southLng;
				point3.PolygonID = rectangularShape.PolygonID;
				(double southEastLat, double southEastLng) = coordinateCalculator.CalculateCoordinate(localPoint.Lat, localPoint.Lng, "SE", 0.5 * Math.Sqrt(2));
				point4.Lat = southEastLat;
				point4.Lng = southEastLng;
				point4.PolygonID = rectangularShape.PolygonID;

				string marker1 = CreateMarker(point1, true, rectangularShape.PolygonID);
				point1.MarkerID = marker1;
				string marker2 = CreateMarker(point2, true, rectangularShape.PolygonID);
				point2.MarkerID = marker2;
				string marker3 = CreateMarker(point3, true, rectangularShape.PolygonID);
				point3.MarkerID = marker3;
				string marker4 = CreateMarker(point4, true, rectangularShape.PolygonID);
				point4.MarkerID = marker4;
			

				// The polygon joins points in list order: the click, 500 m east, the corner
				// south-east of the click, and 500 m south.
				rectangularShape.Points.Add(point1);
				rectangularShape.Points.Add(point2);
				rectangularShape.Points.Add(point4);
				rectangularShape.Points.Add(point3);

				mapView.Markers.Add(rectangularShape);
				// The if/else chain further down is tested after this, so the Edit branch also
				// runs for this same click.
				_CurrentOperatingMode = "Edit"; //Has to be Edit to get at the infowindow.

				// Clearing the lock re-enables the mode buttons, which check action_lock_mutex.
				action_lock_mutex = false;
			}
			if (_CurrentOperatingMode == "InsertMarkers")
			{
				if (_SelectedOperatingArea != null && _SelectedOperatingAreaMarker != null)
				{
					if (locatedItem != null)
					{
						//Is the marker we are on the wrong polygon?
						if (_SelectedOperatingAreaMarker.PolygonID != locatedItem.PolygonID)
						{
							// Returning keeps InsertMarkers active and the lock set, so another
							// marker can be clicked.
							return;
						}

						int insertAfter = _SelectedOperatingArea.Points.IndexOf(_SelectedOperatingAreaMarker.Position);
						int insertBefore = _SelectedOperatingArea.Points.IndexOf(locatedItem.Position);

						if (areMarkersNeighbours(insertAfter, insertBefore))
						{
							isMarkerBeingMoved = false;
							bool direction = false;

							if (insertAfter > insertBefore)
							{
								direction = false; //Traveling down the array towards 0.
							}
							else
							{
								direction = true; //Traveling up the array towards array.Size()
							}

							//Because there are only two cases, we can make an additional point for including specific directions.
							if (insertAfter == 0 && insertBefore == _SelectedOperatingArea.Points.Count - 1)
							{
								direction = false; //Traveling down the array towards 0.
							}
							if (insertAfter == _SelectedOperatingArea.Points.Count - 1 && insertBefore == 0)
							{
								direction = true; //Traveling up the array towards array.Size()
							}

							//-------------------

							PointLatLng source = new PointLatLng();
							PointLatLng destination = new PointLatLng();

							// Source is always the selected marker and destination the clicked
							// one. Direction only changes how the points are inserted below.
							if (direction == true)
							{
								source = _SelectedOperatingAreaMarker.Position; //With this direction we traveling up the array.
								destination = locatedItem.Position;
							}
							else
							{
								source = _SelectedOperatingAreaMarker.Position; //With this direction we are traveling down the array.
								destination = locatedItem.Position;
							}


							// Marker spacing comes from SplitMarkersIntermediateMarkerDistance.
							var listOfPoints = LocationHelper.FindPointsAlongLine(source, destination, appSettings.SplitMarkersIntermediateMarkerDistance);
							if (direction == true)
							{
								// Inserting each point at the same index in reverse order leaves
								// them in listOfPoints order. With [A,B] and points [p0,p1,p2] at
								// index 1, the result is [A,p0,p1,p2,B].
								for (int i = listOfPoints.Count - 1; i >= 0; i--)
								{
									string markerID = CreateMarker(listOfPoints[i], false, _SelectedOperatingArea.PolygonID);
									PointLatLng newPoint1 = new PointLatLng() { Lat = listOfPoints[i].Lat, Lng = listOfPoints[i].Lng, MarkerID = markerID, PolygonID = _SelectedOperatingArea.PolygonID };
									_SelectedOperatingArea.Points.Insert(insertBefore, newPoint1);
								}
							}
							else
							{
								// Inserting in forward order at the selected marker's index
								// reverses them. With [A,B,C], C selected and points [p0,p1] from
								// C towards B, the result is [A,B,p1,p0,C], so p0 stays next to C.
								for (int i = 0; i < listOfPoints.Count; i++)
								{
									string markerID = CreateMarker(listOfPoints[i], false, _SelectedOperatingArea.PolygonID);
									PointLatLng newPoint1 = new PointLatLng() { Lat = listOfPoints[i].Lat, Lng = listOfPoints[i].Lng, MarkerID = markerID, PolygonID = _SelectedOperatingArea.PolygonID };
									_SelectedOperatingArea.Points.Insert(insertAfter, newPoint1);
								}
							}
							vm.SelectedMission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count;
							//Update the KML file on disk.
							saveKML(getFullPathToKmlFileForPolygon(_SelectedOperatingArea.PolygonID), _SelectedOperatingArea.Points);
							//Update the shape with newly added points.
							highlightOperatingArea(_SelectedOperatingArea);

						}
						// Setting Edit here also lets the Edit branch below run for the same
						// click. On a wrong-polygon marker the early return keeps InsertMarkers
						// active.
						_CurrentOperatingMode = "Edit"; //Has to be Edit to get at the infowindow.
						action_lock_mutex = false;
					}
				}
			}
			if (_CurrentOperatingMode == "InsertMarker")
			{
				if (_SelectedOperatingArea != null && _SelectedOperatingAreaMarker != null)
				{
					if (locatedItem != null)
					{
						// The same marker leaves the mode at InsertMarker and the lock set, so the
						// user can click another marker.
						if (_SelectedOperatingAreaMarker == locatedItem)
						{
							//Ignore if the same marker.
						}
						else
						{
							//Is the marker we are on the wrong polygon?
							if (_SelectedOperatingAreaMarker.PolygonID != locatedItem.PolygonID)
							{
								return;
							}

							int insertAfter = _SelectedOperatingArea.Points.IndexOf(_SelectedOperatingAreaMarker.Position);
							int insertBefore = _SelectedOperatingArea.Points.IndexOf(locatedItem.Position);

							if (areMarkersNeighbours(insertAfter, insertBefore))
							{
								//This is where our code needs to be for inserting a marker between two existing markers.
								isMarkerBeingMoved = false;

								PointLatLng middle = Midpoint(_SelectedOperatingAreaMarker.Position, locatedItem.Position);
								middle.PolygonID = _SelectedOperatingArea.PolygonID;
								string marker1 = CreateMarker(middle, false, _SelectedOperatingArea.PolygonID);
								middle.MarkerID = marker1;

								int insertIndex1 = _SelectedOperatingArea.Points.IndexOf(_SelectedOperatingAreaMarker.Position);
								int insertIndex2 = _SelectedOperatingArea.Points.IndexOf(locatedItem.Position);

								int minIndex = Math.Min(insertIndex1, insertIndex2);
								int maxIndex = Math.Max(insertIndex1, insertIndex2);

								// A gap of more than one can only be the first/last pair, so
								// inserting at index 0 puts the midpoint on the closing edge.
								// Otherwise it goes between the two points: indices 1 and 2 insert
								// at 2.
								if (maxIndex - minIndex  > 1)
								{
									//Logically, this inserts the marker where it starts. 
									_SelectedOperatingArea.Points.Insert(minIndex, middle);
								}
								else
								{
									_SelectedOperatingArea.Points.Insert(maxIndex, middle);
								}
								//Update the KML file on disk.
								vm.SelectedMission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count;
								saveKML(getFullPathToKmlFileForPolygon(_SelectedOperatingArea.PolygonID), _SelectedOperatingArea.Points);
								//Update the shape with newly added points.
								highlightOperatingArea(_SelectedOperatingArea);

							}
							_CurrentOperatingMode = "Edit"; //Has to be Edit to get at the infowindow.
							action_lock_mutex = false;
						}
					}
				}
			}
			else if (_CurrentOperatingMode == "SliceMission")
			{
				if (_SelectedOperatingArea != null && locatedItem != null)
				{
					if (locatedItem.MarkerID != _SelectedOperatingAreaMarker.MarkerID)
					{
						if (locatedItem.PolygonID == _SelectedOperatingArea.PolygonID)
						{
							isMarkerBeingMoved = false;

							GMapPolygon newPolygon = GiveMeAPolygon(new List<PointLatLng>());
							var (newSingleOperatingAreaPoints, newSliceOperatingAreaPoints) = UnzipPolygon(_SelectedOperatingArea, _SelectedOperatingAreaMarker.MarkerID, locatedItem.MarkerID, newPolygon.PolygonID);

							//Sift through all of our markers and match them to the smaller polygon they need to be married to.  
							foreach (var marker in mapView.Markers)
							{
								// The type must match GMapMarker exactly, so polygons in the same
								// collection are skipped.
								if (marker.GetType() == typeof(GMapMarker)) 
								{ 
									if (marker.PolygonID == _SelectedOperatingArea.PolygonID)
									{
										
										foreach(var newPoint in newSliceOperatingAreaPoints)
										{
											if (newPoint.MarkerID == marker.MarkerID)
											{
												marker.PolygonID = newPolygon.PolygonID;
												Trace.WriteLine("Reassigning " + marker.PolygonID + " to " + newPolygon.PolygonID);
											}
										}
									}
								}
							}

							//Modify our current operating area.
							//First we clear out the polygon.
							_SelectedOperatingArea.Points.Clear();
							//Then, since we are generating a new file from our temporary list, we need to intialize our start and end markers
							//and instantiate them.
							var keptCutEdgePoints = LocationHelper.FindPointsAlongLine(newSingleOperatingAreaPoints[newSingleOperatingAreaPoints.Count - 1], newSingleOperatingAreaPoints[0], appSettings.PolygonSliceIntermediateMarkerDistance);
							foreach(PointLatLng pointToAdd in keptCutEdgePoints)
							{
								string markerID = CreateMarker(pointToAdd, false, _SelectedOperatingArea.PolygonID);
								PointLatLng newPoint1 = new PointLatLng() { Lat = pointToAdd.Lat, Lng = pointToAdd.Lng, MarkerID = markerID, PolygonID = _SelectedOperatingArea.PolygonID };
								newSingleOperatingAreaPoints.Add(newPoint1);
							}
							//Then we set the points of our smaller operating area to our remaining points.
							_SelectedOperatingArea.Points = newSingleOperatingAreaPoints;
							//Saving our KML file.
							vm.SelectedMission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count;
							vm.SelectedMission.SurfaceArea = createMeasurementString();
							saveKML(getFullPathToKmlFileForPolygon(_SelectedOperatingArea.PolygonID), _SelectedOperatingArea.Points);

							//Then, we work on our new operating area.
							ProjectModel sliceProject = vm.SelectedProject;
							string pathToNewFile = System.IO.Path.Combine(appSettings.ProjectsFolder, sliceProject.Name);
							// The name only carries day and time to the second. A second slice in
							// the same project within the same second reuses the name, and the
							// copy below overwrites it.
							string convertedFileName = "Mission-" + DateTime.Now.ToString("dd_HH-mm-ss") + ".kml";
							string fullPathNewKMLFile = System.IO.Path.Combine(pathToNewFile, convertedFileName);

							// Each new area file starts as a copy of the template and is then
							// filled by saveKML.
							System.IO.File.Copy(System.IO.Path.Combine(appSettings.TemplatesPath, appSettings.TemplateName), fullPathNewKMLFile, true);
							newPolygon.Points = newSliceOperatingAreaPoints;
							var newCutEdgePoints = LocationHelper.FindPointsAlongLine(newPolygon.Points[0], newPolygon.Points[newPolygon.Points.Count - 1], appSettings.PolygonSliceIntermediateMarkerDistance);
							// Walking newCutEdgePoints backwards appends points running from the last
							// slice point back to the first, which fills in the cut edge of the
							// new area.
							for (int i = newCutEdgePoints.Count - 1; i >= 0; i--)
							{
								string markerID = CreateMarker(newCutEdgePoints[i], false, newPolygon.PolygonID);
								PointLatLng newPoint1 = new PointLatLng() { Lat = newCutEdgePoints[i].Lat, Lng = newCutEdgePoints[i].Lng, MarkerID = markerID, PolygonID = newPolygon.PolygonID };
								
								newPolygon.Points.Add(newPoint1);
							}
							saveKML(fullPathNewKMLFile, newPolygon.Points);
							// TotalPoints and SurfaceArea are left bare here. They are filled in
							// below, once the new mission has been selected.
							vm.Missions.Add(new MissionModel { FullPath = fullPathNewKMLFile, Name = convertedFileName, FileName = convertedFileName, DateModified = DateTime.Now.ToString("dd_HH-mm-ss"), PolygonID = newPolygon.PolygonID, TotalPoints = "Points " });
							sliceProject.TotalMissions = "Missions " + vm.Missions.Count.ToString();
							
							mapView.RegenerateShape(_SelectedOperatingArea);

							mapView.Markers.Add(newPolygon);

							_SelectedOperatingArea = newPolygon;

							mapView.RegenerateShape(_SelectedOperatingArea);
							highlightOperatingArea(_SelectedOperatingArea);
							_CurrentOperatingMode = "Edit"; //Has to be Edit to get at the infowindow.
							action_lock_mutex = false;
							// The mission just added is the last item in Missions.
							vm.SelectedMission = vm.Missions[vm.Missions.Count-1];
							vm.SelectedMission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count;
							vm.SelectedMission.SurfaceArea = createMeasurementString();
							MissionsList.SelectedItem = vm.Missions[vm.Missions.Count - 1];
							isMarkerBeingMoved = false;
						}
					}
				}
				// Slice mode returns whether or not a slice happened. The mode stays SliceMission
				// until a valid second marker of the same area is clicked.
				return;
				
			}
			else if (_CurrentOperatingMode == "Edit")
			{

				if (e.LeftButton == MouseButtonState.Pressed)
				{
					GMapMarker markerUnderMouse = isOverMarker();
					// Only markers of the selected area can be dragged. A click on another area's
					// marker does nothing here.
					if (markerUnderMouse != null && _SelectedOperatingArea != null && ( _SelectedOperatingArea.PolygonID == markerUnderMouse.PolygonID))
					{
						isMarkerBeingMoved = true;
						markerBeingMoved = markerUnderMouse;
						GenerateMarkerEllipse(markerUnderMouse);
						markerSelected = true;
					}

					if(!markerSelected)
					{
						// ModifierKeys.ToString() gives "Control" only when Control is held alone.
						// Control with Shift does not match.
						if (_SelectedOperatingArea != null && Keyboard.Modifiers.ToString() == "Control")
						{
							//Use this to determine where to insert the new marker.
							//Find the 2 closest markers of _SelectedOperatingArea.Points against our clicked on point
							List<double> reusableListOfDistances = new List<double>();
							foreach (var markerToCheck in _SelectedOperatingArea.Points)
							{
								reusableListOfDistances.Add(LocationHelper.DistanceBetweenTwoGPSCoordinates(localPoint, markerToCheck));
							}
							if (reusableListOfDistances.Count > 0)
							{
								double closest = double.MaxValue;
								int indexOfCurrentClosest = 0;
								for (int i = 0; i < reusableListOfDistances.Count; i++)
								{
									if (reusableListOfDistances[i] < closest)
									{
										closest = reusableListOfDistances[i];
										indexOfCurrentClosest = i;
									}
								}

								double nextClosest = double.MaxValue;
								int indexOfNextClosest = 0;
								for (int i = 0; i < reusableListOfDistances.Count; i++)
								{
									// Distances equal to the closest are skipped, so a tie with
									// the closest point is not picked as next closest.
									if (reusableListOfDistances[i] != closest)
									{
										if (reusableListOfDistances[i] < nextClosest)
										{
											nextClosest = reusableListOfDistances[i];
											indexOfNextClosest = i;
										}
									}
								}

								//Make a new marker at CLICKED LOCATION (newlat lng);
								string newMarkerID = CreateMarker(localPoint, false, _SelectedOperatingArea.PolygonID);
								localPoint.PolygonID = _SelectedOperatingArea.PolygonID;
								var generatedSpot = new PointLatLng(newlat, newlng, "", "", "", false) { MarkerID = newMarkerID, PolygonID = _SelectedOperatingArea.PolygonID };
								if(Keyboard.Modifiers.ToString() != "Ctrl")
								{
									mapView.RegenerateShape(_SelectedOperatingArea);
								}
								// The clicked point goes between the two closest points, after the
								// closest when the next closest follows it in the ring. Otherwise it
								// goes in at the closest point's index, just before that point.
								int insertIndex = indexOfNextClosest == (indexOfCurrentClosest + 1) % _SelectedOperatingArea.Points.Count ? indexOfCurrentClosest + 1 : indexOfCurrentClosest;
								_SelectedOperatingArea.Points.Insert(insertIndex, generatedSpot);
								//Update the KML file on disk.
								saveKML(getFullPathToKmlFileForPolygon(_SelectedOperatingArea.PolygonID), _SelectedOperatingArea.Points);
								//To fix the problem when we insert an extra marker, the area doesn't increase live, let's do it once again.
								MissionModel currentMission = vm.SelectedMission;
								if (currentMission != null)
								{
									currentMission.SurfaceArea = createMeasurementString();
									currentMission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count;
								}
								//Update the shape with newly added points.
								mapView.RegenerateShape(_SelectedOperatingArea);
							}
							
							highlightOperatingArea(_SelectedOperatingArea);
						}
					}
				}
			}
			else if (_CurrentOperatingMode == "Select")
			{
				foreach (var m in mapView.Markers)
				{
					if(m.GetType() == typeof(GMapPolygon))
					{
						GMapPolygon gp = (GMapPolygon)m;
						// The first polygon in Markers order that contains the click wins when
						// areas overlap.
						if (isInsidePolygon(localPoint, gp.Points))
						{
							_SelectedOperatingArea = gp;
							// If no mission has this PolygonID, SelectedMission becomes null.
							var polygonMission = vm.Missions.FirstOrDefault(p => p.PolygonID == _SelectedOperatingArea.PolygonID);
							vm.SelectedMission = polygonMission;
							highlightOperatingArea(_SelectedOperatingArea);
							Trace.WriteLine("PolygonID: " + _SelectedOperatingArea.PolygonID);
							_CurrentOperatingMode = "Edit";
							return;
						}
					}
				}
			}
			else if (_CurrentOperatingMode == "Create")
			{
				bool genGMapPolygon = false;
				// Only the first click after ButtonMissionCreate_Click makes a polygon. Later
				// clicks keep adding points to the same area while the mode stays Create.
				if (_SelectedOperatingArea == null)
				{
					List<PointLatLng> allPoints = new List<PointLatLng>();
					GMapPolygon newGPolygon = GiveMeAPolygon(allPoints);
					mapView.Markers.Add(newGPolygon);
					_SelectedOperatingArea = newGPolygon;
					genGMapPolygon = true;
				}
				
				//This should automatically generate a preform for the KML file. 
				//if a PolyID doesn't exist create one. Otherwise everything gets added to the same PolyID
				string markerId = CreateMarker(localPoint, genGMapPolygon, _SelectedOperatingArea.PolygonID);
				localPoint.MarkerID = markerId;
				if (genGMapPolygon)
				{
					// IsFirst and the true flag passed to CreateMarker mark only the opening point
					// of a new area.
					localPoint.IsFirst = true;
				}
				localPoint.PolygonID = _SelectedOperatingArea.PolygonID;
				_SelectedOperatingArea.Points.Add(localPoint);	//Create the marker
				mapView.RegenerateShape(_SelectedOperatingArea);
				_SelectedOperatingAreaMarker = GetMarker(markerId);	//Grab the marker we just created and latch on to it.
				highlightOperatingArea(_SelectedOperatingArea);
			}
			return;
		}
		

		
		public GMapPolygon GiveMeAPolygon(List<PointLatLng> points)
		{
			
			GMapPolygon polygon = new GMapPolygon(points);

			polygon.Shape = new Ellipse							//Change markers to spheres.
			{
				Width = 12,
				Height = 12,
				Stroke = Brushes.Black,
				StrokeThickness = 0.50,
				Fill = Brushes.Red
			};

			// Tag and PolygonID come from separate GenerateUniqueID calls and need not match.
			// Lookups elsewhere use PolygonID.
			polygon.Tag = "Polygon-" + GenerateUniqueID(4);
			polygon.PolygonID = "Polygon-" + GenerateUniqueID(4);
			// The polygon keeps the caller's list instance, so later changes to that list change
			// the polygon's points.
			polygon.Points = points;

			return polygon;
		}

		private void mapView_ButtonEditMode(object sender, RoutedEventArgs e)
		{
			// Mode changes are ignored while an action holds action_lock_mutex.
			if (!action_lock_mutex)
			{
				_CurrentOperatingMode = "Edit";
			}
		}

		private void mapView_ButtonSelectMission(object sender, RoutedEventArgs e)
		{
			if (!action_lock_mutex)
			{
				_CurrentOperatingMode = "Select";
			}
		}

		private void ButtonMissionCreate_Click(object sender, RoutedEventArgs e)
		{
			if (!action_lock_mutex)
			{
				
				MainViewModel vm = (MainViewModel)DataContext;
				// Without a selected project nothing happens, because new areas are saved under a
				// project folder.
				if (vm.SelectedProject != null)
				{
					_CurrentOperatingMode = "Create";
					// Clearing the selection makes the next map click start a new polygon, and the
					// lock blocks mode buttons meanwhile.
					_SelectedOperatingArea = null;
					action_lock_mutex = true;
				}
			}
		}
		
		private void ProcessUserInput(string userInput)
		{
			// ButtonProjectCreate_Click reads this field after the dialog closes.
			// UserInputReceived must fire before ShowDialog returns true, or the previous title is
			// used.
			DMF_InputWindow_transferTextBetweenWindows = userInput;
		}

		private void ButtonProjectCreate_Click(object sender, RoutedEventArgs e)
		{
			if (!action_lock_mutex) {
				//Wait for title_dialog to close before generating a new project to add to the collection.
				DMF_InputWindow title_dialog = new DMF_InputWindow();
				title_dialog.Title = "Create Project";
				title_dialog.Owner = Application.Current.MainWindow;

				// Subscribe to the event
				title_dialog.UserInputReceived += ProcessUserInput;

				bool? result = title_dialog.ShowDialog();

				if (result == true)
				{
					string title = DMF_InputWindow_transferTextBetweenWindows;
					try
					{
						// Directory.CreateDirectory does not fail when the folder exists, so a
						// repeated title adds another entry for the same folder.
						DirectoryInfo dInfo = Directory.CreateDirectory(System.IO.Path.Combine(appSettings.ProjectsFolder, title));
						
						MainViewModel myGlobalVM = (MainViewModel)DataContext;
						myGlobalVM.Projects.Add(new ProjectModel { Name = title, TotalMissions = "No Missions", DateModified = dInfo.LastAccessTime.ToString(), FullPath = System.IO.Path.Combine(appSettings.ProjectsFolder, title) });
						// The project just added is the last item, and it becomes the selected
						// one.
						ProjectsList.SelectedItem = ProjectsList.Items[ProjectsList.Items.Count - 1];
						myGlobalVM.SelectedProject = (ProjectModel)ProjectsList.Items[ProjectsList.Items.Count - 1];
					}
					catch (DirectoryNotFoundException)
					{
					}
				}	
			}
		}
	}
}
