/*
 * Registers the MVC controllers, one shared blob storage and one shared case base, and a CORS
 * policy, then builds the request pipeline that serves static files and routes the remaining
 * requests to the controllers.
 */
using KitchenCBR;
using KitchenCBR.CaseBase;
using KitchenCBR.Storage;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpsPolicy;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Mvc;

namespace Autoplanning.Web
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        /// <summary>
        /// The same name both registers the policy in ConfigureServices and applies it in
        /// Configure, so the two must match.
        /// </summary>
        private readonly string MyAllowSpecificOrigins = "_myAllowSpecificOrigins";

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            // Endpoint routing is turned off so that app.UseMvc below can route requests to the
            // controllers.
            services.AddMvc(options => options.EnableEndpointRouting = false)
                .AddNewtonsoftJson()
                .SetCompatibilityVersion(CompatibilityVersion.Version_2_2);

            // Created once here and shared by every request and controller.
            services.AddSingleton<IStorage>(new AzureBlobStorage(Configuration.GetConnectionString("storage:storageUri")));

            services.AddSingleton<ICaseBase>(new MongoCB(Configuration.GetConnectionString("casebase:mongostring")));

            services.AddCors(options =>
            {
                options.AddPolicy(MyAllowSpecificOrigins,
                builder =>
                {
                    builder.WithOrigins("http://localhost:4200")
                    .AllowAnyMethod()
                    .AllowAnyHeader();
                });
            });
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IHostingEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseHsts();
            }
            // CORS runs before MVC so that controller responses get the policy headers;
            // UseDefaultFiles must come before UseStaticFiles to rewrite folder requests to a
            // default file.
            app.UseCors(MyAllowSpecificOrigins);
            app.UseDefaultFiles();
            app.UseStaticFiles();
            app.UseMvc();
        }
    }
}
