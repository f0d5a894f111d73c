// Part of the stand-in for the back end: the customer's REST calls under /api/customers (orders, their
// items and fulfilments, time confirmations, positions and the dashboard summary).
using ZalbeRio.Models;

namespace ZalbeRio.Server
{
    /// <summary>
    /// Registers the customer's handlers with ApiEndpoints.Api under the role "c" and serves them
    /// from the shared Store, changing its order and shift records in place. Lookups go through
    /// MyOrders, MyOrder and MyShift, which keep only records whose CustomerId equals c.Me, so an
    /// id belonging to another customer gives a not-found result. New and extended orders pass
    /// through AddItems, which checks every weekly item before adding any shift and then adds
    /// Quantity shifts per date, moving an end time that is not after the start onto the next day.
    /// A copy moves the non-canceled shifts on by the fewest whole weeks, at least one, that put
    /// the earliest of them after today. The bulk time confirmation runs Confirm without applying
    /// for every unconfirmed shift of the caller's found in the body and stores nothing if any is
    /// refused, then runs it again to store them all; the single PUT confirms when a TimeRecord is
    /// sent for an unconfirmed shift and otherwise edits the schedule through Edit.
    /// </summary>
    public static class CustomerEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            void Api(string method, string pattern, Func<Call, IResult> handler) => ApiEndpoints.Api(app, store, method, pattern, "c", handler);

            Api("GET", "customers/orders/headers", c =>
            {
                var from = ApiEndpoints.Date(c.Query("startDate")) ?? DateTime.MinValue;
                var to = ApiEndpoints.Date(c.Query("endDate")) ?? DateTime.MaxValue;
                var headers = MyOrders(c).Select(c.Store.Header).Where(h => h.StartDate <= to && h.EndDate >= from);

                return Json.Send(headers.OrderBy(h => h.StartDate).ThenBy(h => h.OrderNo).ToArray());
            });

            Api("GET", "customers/orders/{id}/header", c => MyOrder(c) is OrderRecord o ? Json.Send(c.Store.Header(o)) : Json.NotFound());

            Api("GET", "customers/orders/{id}/items", c => MyOrder(c) is OrderRecord o ? Json.Send(o.Shifts.OrderBy(s => s.ShiftStart).Select(c.Store.Item).ToArray()) : Json.NotFound());

            Api("GET", "customers/orders/{id}/fullfillments", c => MyOrder(c) is OrderRecord o ? Json.Send(o.Shifts.OrderBy(s => s.ShiftStart).Select(c.Store.Fulfilment).ToArray()) : Json.NotFound());

            // The app reads one fulfilment from ".../items/{itemId}".
            Api("GET", "customers/orders/{id}/items/{itemId}", c => MyShift(c, c.Id("itemId")) is ShiftRecord s ? Json.Send(c.Store.Fulfilment(s)) : Json.NotFound());

            Api("GET", "customers/orders/{id}/fullfillments/{itemId}", c => MyShift(c, c.Id("itemId")) is ShiftRecord s ? Json.Send(c.Store.Fulfilment(s)) : Json.NotFound());

            Api("GET", "customers/positions", c => Json.Send(c.Store.Positions));

            Api("POST", "customers/orders", c =>
            {
                var order = new OrderRecord { Id = Guid.NewGuid(), Number = c.Store.NextOrderNumber(), CustomerId = c.Me, OrderDate = Clock.Now };
                var refused = AddItems(c, order, c.Read<List<WeeklyItems>>());

                if (refused != null)
                {
                    return refused;
                }

                c.Store.Orders.Add(order);
                return Json.Send(c.Store.Header(order));
            });

            Api("PUT", "customers/orders/{id}", c =>
            {
                var order = MyOrder(c);

                if (order == null)
                {
                    return Json.NotFound();
                }

                if (c.Store.OrderStatus(order) != "Open")
                {
                    return Json.Invalid("OrderId", "Only open orders can be added to.");
                }

                return AddItems(c, order, c.Read<List<WeeklyItems>>()) ?? Json.Ok();
            });

            // Copy: the order's shifts again, moved on by whole weeks to the first week still to come.
            Api("COPY", "customers/orders/{id}", c =>
            {
                var source = MyOrder(c);
                var shifts = source?.Shifts.Where(s => s.Status != "Canceled").ToList();

                if (source == null)
                {
                    return Json.NotFound();
                }

                if (shifts.Count == 0)
                {
                    return Json.Invalid("OrderId", "This order has no shifts to copy.");
                }

                var weeks = 1;

                while (shifts.Min(s => s.ShiftStart.Date).AddDays(7 * weeks) <= Clock.Today)
                {
                    weeks++;
                }

                var order = new OrderRecord { Id = Guid.NewGuid(), Number = c.Store.NextOrderNumber(), CustomerId = c.Me, OrderDate = Clock.Now };
                order.Shifts = shifts.Select(s => new ShiftRecord
                {
                    Id = Guid.NewGuid(),
                    Order = order,
                    PositionId = s.PositionId,
                    ShiftStart = s.ShiftStart.AddDays(7 * weeks),
                    ShiftEnd = s.ShiftEnd.AddDays(7 * weeks),
                    CustomerNotes = s.CustomerNotes,
                    EmployeeNotes = s.EmployeeNotes
                }).ToList();

                c.Store.Orders.Add(order);
                return Json.Send(c.Store.Header(order));
            });

            Api("POST", "customers/orders/{id}/cancel", c =>
            {
                var order = MyOrder(c);

                if (order == null)
                {
                    return Json.NotFound();
                }

                if (c.Store.Header(order).StartDate <= Clock.Today.AddDays(1))
                {
                    return Json.Invalid("StartDate", "Orders that start tomorrow or earlier cannot be canceled.");
                }

                order.Canceled = true;
                order.Shifts.Where(s => s.ShiftStart > Clock.Now).ToList().ForEach(s => s.Status = "Canceled");
                return Json.Ok();
            });

            Api("POST", "customers/orders/{id}/fullfillments/{itemId}/cancel", c =>
            {
                var s = MyShift(c, c.Id("itemId"));

                if (s == null)
                {
                    return Json.NotFound();
                }

                if (s.ShiftStart.Date <= Clock.Today.AddDays(1))
                {
                    return Json.Invalid("ShiftStart", "Shifts that start tomorrow or earlier cannot be canceled.");
                }

                s.Status = "Canceled";
                return Json.Ok();
            });

            // One fulfilment: a time confirmation when it carries a TimeRecord, else a schedule edit.
            Api("PUT", "customers/orders/{id}/fullfillments/{itemId}", c =>
            {
                var body = c.Read<OrderFullfillment>();
                var s = MyShift(c, body?.Id ?? c.Id("itemId")) ?? MyShift(c, c.Id("itemId"));

                if (s == null || body == null)
                {
                    return Json.NotFound();
                }

                if (!string.IsNullOrWhiteSpace(body.TimeRecord) && !Store.Confirmed(s))
                {
                    return Confirm(s, body, true) ?? Json.Ok();
                }

                return Edit(c, s, body) ?? Json.Ok();
            });

            Api("PUT", "customers/fullfillments", c =>
            {
                var items = (c.Read<List<OrderFullfillment>>() ?? new List<OrderFullfillment>())
                    .Select(f => (Body: f, Shift: MyShift(c, f?.Id ?? Guid.Empty)))
                    .Where(x => x.Shift != null && !Store.Confirmed(x.Shift))
                    .ToList();
                var refused = items.Select(x => Confirm(x.Shift, x.Body, false)).FirstOrDefault(r => r != null);

                if (refused != null)
                {
                    return refused;
                }

                items.ForEach(x => Confirm(x.Shift, x.Body, true));
                return Json.Ok();
            });

            Api("GET", "customers/fullfillments/timeconfirmationoverdue", c =>
            {
                return Json.Send(MyOrders(c).SelectMany(o => o.Shifts).Where(Store.Overdue).OrderBy(s => s.ShiftStart).Select(c.Store.Fulfilment).ToArray());
            });

            Api("GET", "customers/summary", c =>
            {
                var current = MyOrders(c).Select(c.Store.Header).Where(h => h.EndDate >= Clock.Today).ToList();
                var shifts = MyOrders(c).SelectMany(o => o.Shifts).Where(s => s.Status != "Canceled").ToList();

                return Json.Send(new CustomerSummary
                {
                    OpenOrders = current.Count(h => h.Status == "Open"),
                    FilledOrders = current.Count(h => h.Status == "Filled"),
                    UnconfirmedTimeSlips = shifts.Count(Store.Overdue),
                    TodaysOrders = shifts.Where(s => s.ShiftStart.Date == Clock.Today).Select(s => s.Order).Distinct().Count(),
                    TodaysShifts = shifts.Count(s => s.ShiftStart.Date == Clock.Today)
                });
            });
        }

        private static IEnumerable<OrderRecord> MyOrders(Call c) => c.Store.Orders.Where(o => o.CustomerId == c.Me);

        private static OrderRecord MyOrder(Call c) => MyOrders(c).FirstOrDefault(o => o.Id == c.Id());

        /// <summary>A shift of one of my orders, found by its own id (the path's order id may be empty).</summary>
        private static ShiftRecord MyShift(Call c, Guid id)
        {
            var s = c.Store.Shift(id);
            return s != null && s.Order.CustomerId == c.Me ? s : null;
        }

        /// <summary>
        /// For each item and each date StartDate..EndDate, Quantity open shifts at the item's times of day.
        /// </summary>
        private static IResult AddItems(Call c, OrderRecord order, List<WeeklyItems> items)
        {
            if (items == null || items.Count == 0)
            {
                return Json.Invalid("WeeklyItems", "Add at least one item to the order.");
            }

            foreach (var item in items)
            {
                var refusal = c.Store.PositionTitle(item.PositionId) == null ? ("PositionId", "Choose a position.")
                    : item.Quantity < 1 || item.Quantity > 100 ? ("Quantity", "The quantity must be between 1 and 100.")
                    : item.StartDate.Date < Clock.Today ? ("StartDate", "The start date cannot be in the past.")
                    : item.EndDate.Date < item.StartDate.Date ? ("EndDate", "The end date must be on or after the start date.")
                    : (item.EndDate.Date - item.StartDate.Date).TotalDays > 90 ? ("EndDate", "An item can span at most 90 days.")
                    : default;

                if (refusal.Item1 != null)
                {
                    return Json.Invalid(refusal.Item1, refusal.Item2);
                }
            }

            foreach (var item in items)
            {
                for (var day = item.StartDate.Date; day <= item.EndDate.Date; day = day.AddDays(1))
                {
                    var start = DateTime.SpecifyKind(day + item.ShiftStart.TimeOfDay, DateTimeKind.Unspecified);
                    var end = DateTime.SpecifyKind(day + item.ShiftEnd.TimeOfDay, DateTimeKind.Unspecified);

                    for (var i = 0; i < item.Quantity; i++)
                    {
                        order.Shifts.Add(new ShiftRecord
                        {
                            Id = Guid.NewGuid(),
                            Order = order,
                            PositionId = item.PositionId,
                            ShiftStart = start,
                            ShiftEnd = end > start ? end : end.AddDays(1),
                            CustomerNotes = item.CustomerNotes,
                            EmployeeNotes = item.EmployeeNotes
                        });
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Checks (and when <paramref name="apply"/> stores) the customer's confirmation of the time worked.
        /// </summary>
        private static IResult Confirm(ShiftRecord s, OrderFullfillment f, bool apply)
        {
            var timeIn = f.TimeIn ?? s.TimeIn ?? s.ShiftStart;
            var timeOut = f.TimeOut ?? s.TimeOut ?? s.ShiftEnd;

            if (s.Status != "Filled")
            {
                return Json.Invalid("Status", "Only filled shifts can be confirmed.");
            }

            if (timeOut <= timeIn)
            {
                return Json.Invalid("TimeOut", "Time out must be after time in.");
            }

            if (f.BreakDuration < 0 || f.BreakDuration > (timeOut - timeIn).TotalHours)
            {
                return Json.Invalid("BreakDuration", "The break cannot be longer than the time worked.");
            }

            if (apply)
            {
                s.TimeIn = DateTime.SpecifyKind(timeIn, DateTimeKind.Unspecified);
                s.TimeOut = DateTime.SpecifyKind(timeOut, DateTimeKind.Unspecified);
                s.Break = f.BreakDuration;
                s.Comments = f.Comments;
                s.TimeRecord = f.TimeRecord ?? "ZalbeRio";
                s.SubmitSource = "ZalbeRio";
            }

            return null;
        }

        private static IResult Edit(Call c, ShiftRecord s, OrderFullfillment f)
        {
            var start = f.ShiftStart ?? s.ShiftStart;
            var end = f.ShiftEnd ?? s.ShiftEnd;
            var positionId = f.PositionId ?? s.PositionId;

            var refusal = s.Status == "Filled" || s.Status == "Canceled" ? ("Status", "Filled or canceled shifts cannot be changed.")
                : c.Store.PositionTitle(positionId) == null ? ("PositionId", "Choose a position.")
                : start.Date < Clock.Today ? ("ShiftStart", "The shift cannot start in the past.")
                : end <= start ? ("ShiftEnd", "The shift must end after it starts.")
                : default;

            if (refusal.Item1 != null)
            {
                return Json.Invalid(refusal.Item1, refusal.Item2);
            }

            s.ShiftStart = DateTime.SpecifyKind(start, DateTimeKind.Unspecified);
            s.ShiftEnd = DateTime.SpecifyKind(end, DateTimeKind.Unspecified);
            s.PositionId = positionId;
            s.CustomerNotes = f.CustomerNotes;
            s.EmployeeNotes = f.EmployeeNotes;
            return null;
        }
    }
}
